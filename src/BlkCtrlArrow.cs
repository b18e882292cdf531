/*
 * Arrow-key branch block: runLogic asks RunMain whether the arrow key chosen in the select box is
 * pressed. If it is, execution goes on to the block on the right; if not, to the block below.
 * Awake loads the icon and fills the select box from the arrow-key list, which is the text
 * getKeyCode later parses.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //矢印キー
    /// <summary>
    /// 矢印キーブロック
    /// </summary>
    public class BlkCtrlArrow : BlkBase
    {
        //インスペクタのスタート前に引かれる場合もある
        //外部から参照を持つゲームオブジェクトはここでやる
        //参照の無いものとか、Resourcesからのはここでやる
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlArrow");
            initCmbSelect(CmbSelectList.cmbSelectListArrow);
        }

        protected override void Start()
        {
            base.Start();
        }


        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, false, false);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.selectOnlyNarrow);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            if (runMain.checkArrowPressed(getKeyCode()))
            {
                return ctrl.getRunNextRight();
            }

            // キーと違うので下へ
            return ctrl.getRunNextDown();
        }

        public ENArrowKeyboardKey getKeyCode()
        {
            // Parsing ignores case. Select text that names no ENArrowKeyboardKey member makes
            // Enum.Parse throw ArgumentException.
            return (ENArrowKeyboardKey)System.Enum.Parse(typeof(ENArrowKeyboardKey), getSelectUniv(), true);
        }
    }
}
