/*
 * Defines a subtraction block. It hands a target register and two inputs to runMain.calcSubtract
 * and returns the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegSubtract : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegSubtract");

            // The inputs start as 2 and 1.
            setTxbFromVar(1, "2");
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
            setConrolsVisibleSub(true, false, false, true, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            // from1 and from2 are passed in their on-screen order, first input then second.
            runMain.calcSubtract(tgt, from1, from2);

            return ctrl.getRunNext();
        }

    }
}
