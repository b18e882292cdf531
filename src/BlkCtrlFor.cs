/*
 * Counting loop block. On first entry it writes the start value into the target register and marks
 * itself "InLoop" in RunCtrl's per-block info. Each later entry adds one to that register. While
 * the value stays within the end value, the block pushes itself onto RunCtrl's loop list and runs
 * the right branch; once past the end, it clears its mark and continues below.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //ファンクションブロック
    /// <summary>
    /// For文ブロック
    /// </summary>
    public class BlkCtrlFor : BlkBase
    {
        private const string CInLoop = "InLoop";

        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlFor");
            lblFrom2.text ="～";

            setTxbFromVar(1, "1");
            setTxbFromVar(2, "10");
        }

        protected override void Start()
        {
            base.Start();
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(true, false, false, true, true);
            CommonUnity.setCompActive(lblFrom2, true);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.fromLabel);
        }

        override protected BlkBase runLogic(RunMain runMain,RunCtrl ctrl)
        {
            bool flgFinExec = false;

            int regNo = getTgt1Reg();
            long init = getFrom1Var().ToLong();
            long end = getFrom2Var().ToLong();

            long progNow;
            // Any info other than the marker, such as the empty string left by a finished run,
            // counts as a fresh start, so the loop restarts from init.
            if (ctrl.getBlkInfoString(this) != CInLoop)
            {
                runMain.setReg(regNo, init);
                ctrl.setBlkInfo(this, CInLoop);
                progNow = init;
            }
            else
            {
                // The counter lives only in the register, so a block in the right branch that
                // writes this register changes the count.
                progNow = runMain.getReg(regNo).ToLong() + 1;
            }

            // The end is inclusive: 1 to 10 gives 10 passes. With 5 to 3, the first entry already
            // exits, leaving 5 in the register.
            if (progNow > end)
            {
                flgFinExec = true;
            }
            else
            {
                runMain.setReg(regNo, new CLVar(progNow));
            }

            if (!flgFinExec)
            {
                ctrl.pushListBlkLoop(this);
                return ctrl.getRunNextRight();
            }
            else
            {
                ctrl.setBlkInfo(this, "");
                return ctrl.getRunNextDown();
            }
        }
    }
}
