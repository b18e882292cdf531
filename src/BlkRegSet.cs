/*
 * Defines an assignment block. It copies one input value into a target register via runMain.setReg
 * and returns the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegSet : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegSet");

            // Only the first input is used, and it starts as 0.
            setTxbFromVar(1, "0");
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
            // The second input flag stays false because runLogic never calls getFrom2Var.
            setConrolsVisibleSub(true, false, false, true, false);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar from = getFrom1Var();

            runMain.setReg(tgt, from);

            return ctrl.getRunNext();
        }
    }
}
