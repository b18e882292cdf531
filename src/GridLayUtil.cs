/*
 * Lays out child UI objects in rows inside a parent RectTransform. layoutItems first gives each
 * row definition a height, then gives each item in a row a width and a left-to-right position, and
 * finally sizes and places each object. Any object whose width or height is not positive is
 * hidden. Rows stack from the top, with y going negative downward.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;


namespace ProgrammingBlock {
/// <summary>
/// One row: pattern decides whether ratio is a fraction of the parent height, a fixed pixel height,
/// or a weight for sharing leftover height.
/// </summary>
public struct STGridRowLayDef {

    public ENGridLayPattern pattern;
    public float                        ratio;

    public STGridRowLayDef(ENGridLayPattern pattern, float ratio) {
        this.pattern = pattern;
        this.ratio   = ratio;
    }
}

/// <summary>
/// One object to place. row is an index into the definitions array. pattern and ratio set its width
/// as a fraction of the parent width, a multiple of the row height, or a share that can grow.
/// </summary>
public struct STGridRowLayItem {

    public GameObject           go;
    public int                  row;
    public ENGridLayItemPattern pattern;
    public float                ratio;

    public STGridRowLayItem(GameObject go, int row, ENGridLayItemPattern pattern, float ratio) {
        this.go       = go;
        this.row      = row;
        this.pattern  = pattern;
        this.ratio    = ratio;
    }

    public STGridRowLayItem(Component comp, int row, ENGridLayItemPattern pattern, float ratio) {
        this.go       = comp.gameObject;
        this.row      = row;
        this.pattern  = pattern;
        this.ratio    = ratio;
    }
} 


public static class GridLayUtil {
    
    static STGridRowLayDef[] sampDef = {
        new STGridRowLayDef(ENGridLayPattern.pixels, 300f), 
        new STGridRowLayDef(ENGridLayPattern.ratio,  0.2f)
    };
    static STGridRowLayDef[] sampDef2 = {
        new STGridRowLayDef(ENGridLayPattern.ratio, 0.30f), 
        new STGridRowLayDef(ENGridLayPattern.ratio, 0.30f)
    };

    static STGridRowLayItem[] sampItems = {
        new STGridRowLayItem { go = null, pattern = ENGridLayItemPattern.ratio, ratio = 0.2f}, 
        new STGridRowLayItem { go = null, pattern = ENGridLayItemPattern.ratio, ratio = 0.8f}, 
    };
    static STGridRowLayItem[] sampItems2 = {
        new STGridRowLayItem((GameObject)null, 1, ENGridLayItemPattern.ratio, 0.2f), 
        new STGridRowLayItem((GameObject)null, 1, ENGridLayItemPattern.ratio, 0.8f), 
    };
    
    
    private static float sumFloatArray(float[] values) {
        float sum = 0f;
        foreach (float f in values) sum += f;
        return sum;
    }
    
    
    /// <summary>
    /// An item whose row index has no definition keeps zero size and is hidden.
    /// </summary>
    public static void layoutItems(Component parentComp, STGridRowLayDef[] defs,  STGridRowLayItem[] items) {

        Vector2 parentSize = parentComp.GetComponent<RectTransform>().rect.size;
        Vector2[] calcSize = new Vector2[items.Length];
        Vector2[] pos      = new Vector2[items.Length];

        int cntDef = defs.Length;
        float[] defSize = new float[cntDef];
        
        float sum = 0f;
        for(int i=0; i<cntDef; i++) {
            var r = 0f;
            // ratioExpand rows match no case here, so they stay at 0 and get height only from the
            // leftover pass below.
            switch (defs[i].pattern){
            case ENGridLayPattern.ratio:
                r = parentSize.y * defs[i].ratio;
                break;
            case ENGridLayPattern.pixels:
                r = defs[i].ratio;
                break;
            }
            defSize[i] = r;
            
            sum += r;
        } // for
        
        // Leftover height is split among ratioExpand rows by weight. Example: in a parent 500
        // high, a 300-pixel row and a 0.2 ratio row (100) leave 100, so a ratioExpand row weighted
        // 1 gets all 100. With nothing left over, those rows stay at 0 and are hidden.
        if (sum < parentSize.y) {
        	float restHeight = parentSize.y - sum;
        	if (restHeight < 0) restHeight = 0;
        	float total = 0f;
        	for(int i=0; i < cntDef; i++) {
        	    if (defs[i].pattern == ENGridLayPattern.ratioExpand) {
        	        total += defs[i].ratio;
        	    }
        	}
        	for(int i=0; i < cntDef; i++) {
        	    if (defs[i].pattern == ENGridLayPattern.ratioExpand) {
        	        defSize[i] = restHeight * defs[i].ratio / total;
        	    }
        	}
        }
        
        // h runs from 0 downward, so with heights 300 and 100 the rows start at y 0 and y -300.
        float h = 0f;
        for(int i=0; i < cntDef; i++) {
            for(int j = 0; j < items.Length; j++) {
                if (items[j].row == i) {
                    pos[j].y      = h;
                    calcSize[j].y = defSize[i];
                }
            }
            h -= defSize[i];
        } //for
        
        
        for(int i=0; i < cntDef; i++) {
            float sumForRatio = 0f;
            float w;
            for (int j = 0; j < items.Length; j++) {
                if (items[j].row == i) {
                    switch(items[j].pattern) {
                    case ENGridLayItemPattern.ratio:
                    case ENGridLayItemPattern.ratioExpand:
                        w = parentSize.x * items[j].ratio;
                        calcSize[j].x = w;
                        sumForRatio  += w;
                        break;
                    // 高さ依存
                    case ENGridLayItemPattern.heightRatio:
                        // A heightRatio width follows the row height: a row 100 high with ratio 2
                        // gives a width of 200.
                        w = calcSize[j].y * items[j].ratio;
                        calcSize[j].x = w;
                        sumForRatio  += w;
                        break;
                    }
                }
            }
            
            float dif = parentSize.x - sumForRatio;
            // アイテムの相対サイズのサマリが親アイテムの幅を下回った場合
            if (dif > 0f) {
            	// 展開するアイテムの幅の総和を求める
                float sumExpand=0;
                // Spare width goes to ratioExpand items in proportion to their widths. Example: a
                // parent 1000 wide with a ratioExpand 0.2 item (200) and a ratio 0.5 item (500)
                // leaves 300, so the expand item becomes 500. With no expand item the spare width
                // stays empty.
                for(int j = 0; j < items.Length; j++) {
                    if ((items[j].row==i) && (items[j].pattern == ENGridLayItemPattern.ratioExpand)) {
                        sumExpand += calcSize[j].x;
                    }
                }		
                for(int j = 0; j < items.Length; j++) {
                    if ((items[j].row==i) && (items[j].pattern == ENGridLayItemPattern.ratioExpand) && (sumExpand != 0f)) {
                        calcSize[j].x = calcSize[j].x + dif * (calcSize[j].x / sumExpand);
                    }
                }
            } 
            // アイテムの相対サイズのサマリが親アイテムの幅を上回っていた場合
            else { 
            	// 全アイテム間で縮小する
                for(int j = 0; j < items.Length; j++) {
                    // Example: two 0.6 ratio items in a parent 1000 wide need 1200; dif is -200,
                    // so each loses 100 and ends at 500. A dif of exactly 0 also lands here and
                    // changes nothing.
                    if (items[j].row == i) {
                        switch(items[j].pattern) {
                        case ENGridLayItemPattern.ratio:
                        case ENGridLayItemPattern.ratioExpand:
                            if ((calcSize[j].x == 0f) || (sumForRatio==0f)) continue;
                            calcSize[j].x = calcSize[j].x + dif * (calcSize[j].x / sumForRatio);
                            break;
                        // 高さ依存
                        case ENGridLayItemPattern.heightRatio:
                            if ((calcSize[j].x == 0f) || (sumForRatio == 0f)  || (items[j].ratio == 0f)) continue;
                            calcSize[j].x = calcSize[j].x + dif * (calcSize[j].x / sumForRatio);
                            // A heightRatio item keeps its proportions, so a 200x100 item shrunk
                            // to 150 wide becomes 75 high; only that item's height changes.
                            calcSize[j].y = calcSize[j].x / items[j].ratio;
                            break;

                        }
                    }
                }
            }// else
            
            // Items are placed in array order within the row, starting at x 0.
            w = 0f;
            for (int j=0; j < items.Length; j++) {
                if (items[j].row == i) {
                    pos[j].x = w;
                    w       += calcSize[j].x;
                }
            }
        } // for
        
        // 算出されたサイズ、位置でGAオブジェクトを配置
        for (int i=0; i < items.Length; i++) {
            RectTransform rt = items[i].go.GetComponent<RectTransform>();
            if ((calcSize[i].x <= 0f) || (calcSize[i].y <= 0f)) {
                rt.setCompActive(false);
            } else {
                rt.setCompActive(true);
                rt.setRTFSize(calcSize[i]);
                rt.setRTFLocalLTbyFLT(pos[i]);
            }
        }
    }  // layoutItems

}
}
