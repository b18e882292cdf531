/*
 * Lays out register display items in a grid that fits the panel and fills the TTL position and
 * angle fields. Awake creates one prefab item for each possible register, and every layout then
 * shows only the first Settings.numRegCur of them. Update watches both this panel's rect and the
 * register area's rect, and a change to either triggers a relayout and a toio display resize.
 * setSimulatorMode switches between the register and TTL info view and the simulator reset button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;
using static ProgrammingBlock.CommonBlk;
using static ObdeMex.CommonUnity;

namespace ProgrammingBlock
{
    public class PnlRegAreaMain : MonoBehaviour
    {
        private CanvMain main;
        private Image pnlRegArea;
        private Image pnlTTLInfo;
        private Text txtTTLInfoX;
        private Text txtTTLInfoY;
        private Text txtTTLInfoAngle;
        private Button btnSimulatorReset;

        /// <summary>
        /// Holds Settings.CNumRegMax items made in Awake; item 0 supplies the reference size for
        /// layout, so at least one must exist.
        /// </summary>
        List<PnlRegItem> listRegItem = new List<PnlRegItem>();

        Rect lastRTFRectRegArea;
        Rect lastRTFRect;
        /// <summary>
        /// Remembered between dispRegs calls, so relayouts keep showing or hiding register values.
        /// </summary>
        bool flgShowingReg = true;

        float CRegItemMargin_Top = 5;
        float CRegItemMargin_Left = 5;
        float CRegItemMargin_Right = 5;
        float CRegItemMargin_Bottom = 5;
        float CRegItemMargin_X = 5;
        float CRegItemMargin_Y = 3;

        private void Awake()
        {
            main = CanvMain.getCanvMain();
            pnlRegArea = getCompDecendant<Image>(gameObject, "pnlRegArea");
            pnlTTLInfo = getCompDecendant<Image>(gameObject, "pnlTTLInfo");
            txtTTLInfoX = getCompDecendant<Text>(gameObject, "txtTTLInfoX");
            txtTTLInfoY = getCompDecendant<Text>(gameObject, "txtTTLInfoY");
            txtTTLInfoAngle = getCompDecendant<Text>(gameObject, "txtTTLInfoAngle");
            btnSimulatorReset = getCompDecendant<Button>(gameObject, "btnSimulatorReset");

            for (int index = 0; index < Settings.CNumRegMax; index++)
            {
                PnlRegItem item = createPrefab("pnlRegItem", pnlRegArea.transform, "pnlRegItem" + index.ToString()).GetComponent<PnlRegItem>();
                item.initItem(this, index);
                listRegItem.Add(item);
            }

            // Stays hidden until setSimulatorMode(true) shows it.
            setCompActive(btnSimulatorReset, false);
        }

        private void Start()
        {
        }

        private void Update()
        {
            checkResize();
        }

        //リサイズチェック
        private void checkResize()
        {
            Rect rtfRect = this.GetComponent<RectTransform>().rect;
            Rect rectRegOwn = pnlRegArea.GetComponent<RectTransform>().rect;
            // The else-if runs at most one relayout per frame even when both rects change.
            if (lastRTFRect != rtfRect)
            {
                lastRTFRect = rtfRect;
                eventResize();
            }
            else if (lastRTFRectRegArea != rectRegOwn)
            {
                lastRTFRectRegArea = rectRegOwn;
                eventResize();
            }
        }

        //リサイズ時に呼び出される
        public void eventResize()
        {
            redrawPnlRegItems();
            main.toioMain.resizeToioDisp();
        }

        //レジスタが占める領域の大きさが変わったので、表示を再調整する
        private void redrawPnlRegItems()
        {
            // Cell size is the area minus the outer margins and the gaps between cells, divided by
            // the column or row count: width 500 with 5 columns gives (500 - 30) / 5 = 94.
            Vector2 regAreaSize = pnlRegArea.GetComponent<RectTransform>().rect.size;
            Point colRow = getColRow(5);//５列を超えないように表示を行う
            Vector2 regItemSize = new Vector2();
            regItemSize.x = (regAreaSize.x - (CRegItemMargin_Left + CRegItemMargin_Right + CRegItemMargin_X * (colRow.X - 1))) / colRow.X;
            regItemSize.y = (regAreaSize.y - (CRegItemMargin_Top + CRegItemMargin_Bottom + CRegItemMargin_Y * (colRow.Y - 1))) / colRow.Y;
            Vector2 ownSize = listRegItem[0].getSizeOwn();
            for (int index = 0; index < Settings.CNumRegMax; index++)
            {
                PnlRegItem item = listRegItem[index];
                if (index < Settings.numRegCur)
                {
                    setCompActive(item, true);
                    item.setCommentActive();
                    item.dispRegValue(flgShowingReg);
                    item.dispRegCmt();

                    // Scales each item from its own size to the cell; adjustScaleAspectRatio is
                    // applied to the result before use.
                    Vector2 scale = regItemSize / ownSize;
                    scale = adjustScaleAspectRatio(scale);
                    item.GetComponent<RectTransform>().transform.localScale = scale;

                    Vector2 pos = new Vector2();
                    // Items fill the grid row by row from the top left; negative y places each
                    // later row lower.
                    int x = index % colRow.X;
                    int y = index / colRow.X;
                    pos.x = CRegItemMargin_Left + (regItemSize.x + CRegItemMargin_X) * x;
                    pos.y = -(CRegItemMargin_Top + (regItemSize.y + CRegItemMargin_Y) * y);
                    item.transform.localPosition = pos;
                }
                else
                {
                    // Items beyond the current register count are hidden but kept for later use.
                    setCompActive(item, false);
                }
            }
        }

        //レジスタ名の表示場所を５を最大としながら決定する
        private Point getColRow(int maxCol)
        {
            //指定した列数のときに、行数がいくつになるか場を返す整数型の関数が必要。ローカル関数で下記のように書ける。
            int getRow(int col)
            {
                return Mathf.CeilToInt((float)Settings.numRegCur / col);
            }
            //５ ～ 1列になるまで、繰り返し
            int resultCol = maxCol;
            // Tries fewer columns, one at a time; each try gives wider items, and at the item's
            // own aspect ratio they grow taller too.
            for (int col = maxCol - 1; col > 0; col--)
            {
                int row = getRow(col);
                Vector2 regAreaSize = pnlRegArea.GetComponent<RectTransform>().rect.size;
                Vector2 ownSize = listRegItem[0].getSizeOwn();

                float havedToWidth = CRegItemMargin_Left + CRegItemMargin_Right + CRegItemMargin_X * (col - 1);
                float regItemWidth = (regAreaSize.x - havedToWidth) / col;
                float regItemHeight = regItemWidth * ownSize.y / ownSize.x;
                // Height that col columns need: the rows of items, the gaps between rows, and the
                // top and bottom margins.
                float havedToHeight = CRegItemMargin_Top + regItemHeight * row + CRegItemMargin_Y * (row - 1) + CRegItemMargin_Bottom;
                if (havedToHeight > regAreaSize.y)
                {
                    // The first column count that overflows ends the search, leaving resultCol one
                    // above it; with 8 registers, 4 columns (2 rows) fitting and 3 columns (3
                    // rows) not, the result is (4, 2).
                    break;
                }
                resultCol--;
            }
            return new Point(resultCol, getRow(resultCol));
        }

        //reg の表示用
        public void dispRegs(bool redraw, bool showReg)
        {
            if (redraw)
            {
                flgShowingReg = showReg;
                redrawPnlRegItems();
                return;
            }

            // Values are refreshed on every call while shown, but only once when they become
            // hidden.
            if ((flgShowingReg != showReg) || showReg)
            {
                flgShowingReg = showReg;
                for (int index = 0; index < Settings.numRegCur; index++)
                {
                    listRegItem[index].dispRegValue(flgShowingReg);
                }
            }
        }

        //Comment の変更用
        public void eventInpRegCmt_ValueChanged(int regNo, string value)
        {
            // Stores the comment and marks the user data as changed.
            main.getListBlkUserMng().setRegCmt(regNo, value);
            main.getListBlkUserMng().setChanged();
        }


        //TTL の場所を示す情報を表示する
        public void dispTTLInfo(bool show)
        {
            if (show)
            {
                // Position is rounded to 2 decimals and angle to 1; passing false clears all three
                // fields.
                txtTTLInfoX.text = Convert.ToString(Math.Round(main.runMain.ttl.pos.X, 2));
                txtTTLInfoY.text = Convert.ToString(Math.Round(main.runMain.ttl.pos.Y, 2));
                txtTTLInfoAngle.text = Convert.ToString(Math.Round(main.runMain.ttl.angle.ToDouble(), 1));
                return;
            }

            txtTTLInfoX.text = "";
            txtTTLInfoY.text = "";
            txtTTLInfoAngle.text = "";
        }

        public void setSimulatorMode(bool flgShowSimulator)
        {
            // Simulator mode hides the register area and TTL info and shows only the reset button;
            // leaving it does the reverse.
            setCompActive(pnlRegArea, !flgShowSimulator);
            setCompActive(pnlTTLInfo, !flgShowSimulator);
            setCompActive(btnSimulatorReset, flgShowSimulator);
        }

        public void getSimulatorWorldCorners(Vector3[] corners)
        {
            // Unity's GetWorldCorners fills the caller's array, which must hold four elements.
            this.GetComponent<RectTransform>().GetWorldCorners(corners);
        }

        public void eventBtnSimulatorReset_Click()
        {
            main.toioMain.resetToioSimulator();
        }
    }
}
