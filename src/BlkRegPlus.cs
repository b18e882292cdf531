/*
 * Defines an addition block. At run time it reads a target register and two input values, passes
 * them to runMain.calcAdd, and returns the next block from ctrl.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegPlus : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegPlus");

            // Both inputs start as 1 when the block is created.
            setTxbFromVar(1, "1");
            setTxbFromVar(2, "1");
        }

        protected override void Start()
        {
            base.Start();
        }

        void Update()
        {

        }

        protected override void setControlsVisible()
        {
            // The flags set here match what runLogic reads: one target register and two inputs.
            setConrolsVisibleSub(true, false, false, true, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar xVar1 = getFrom1Var();
            CLVar xVar2 = getFrom2Var();

            runMain.calcAdd(tgt, xVar1, xVar2);

            return ctrl.getRunNext();
        }

    }
}
