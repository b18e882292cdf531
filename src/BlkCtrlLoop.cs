/*
 * Repeat-N block that keeps its pass count in RunCtrl's block info, next to the "InLoop" marker,
 * instead of in a register. Each entry raises the count, pushes the block onto the loop list and
 * runs the right branch. Once the count passes the first input value, it clears the info and
 * continues below. showRunStatus shows the current count on the block while looping and switches
 * the display off otherwise.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //ループブロック
    /// <summary>
    /// ループブロック
    /// </summary>
    public class BlkCtrlLoop : BlkBase
    {
        private const string CInLoop = "InLoop";

        //インスペクタのスタート前に引かれる場合もある
        //外部から参照を持つゲームオブジェクトはここでやる

        //参照の無いものとか、Resourcesからのはここでやる
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlLoop");

            setTxbFromVar(1, "3");
        }

        protected override void Start()
        {
            base.Start();
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.statusAboveFrom1);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            string blkInfoStr = ctrl.getBlkInfoString(this);
            long max = getFrom1Var().ToLong();
            long progNow;

            // The first entry starts at 1. With max 3, passes 1, 2 and 3 run and the fourth entry
            // exits. A max of 0 or less exits on the first entry.
            if (blkInfoStr != CInLoop)
            {
                progNow = 1;
            }
            else
            {
                progNow = ctrl.getBlkInfoLong(this) + 1;
            }

            if (progNow > max)
            {
                // The info is cleared before showRunStatus, so the display switches off and the
                // next run starts again at 1.
                ctrl.setBlkInfo(this, "");
                showRunStatus(runMain, ctrl);
                return ctrl.getRunNextDown();
            }
            else
            {
                ctrl.pushListBlkLoop(this);
                // The count is saved before showRunStatus reads it back through getBlkInfoLong.
                ctrl.setBlkInfo(this, CInLoop, progNow);
                showRunStatus(runMain, ctrl);
                return ctrl.getRunNextRight();
            }
        }

        public override void showRunStatus(RunMain runMain, RunCtrl ctrl)
        {
            if(ctrl.getBlkInfoString(this) != CInLoop){
                runMain.showRunStatus(this, ENOnOffToggle.off, "");
            }
            else
            {
                long now = ctrl.getBlkInfoLong(this);
                runMain.showRunStatus(this, ENOnOffToggle.on, now.ToString());
            }
        }
    }
}
