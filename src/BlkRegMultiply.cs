/*
 * Defines a multiplication block. At run time it reads a target register and two input values,
 * passes them to runMain.calcMultiply, and returns the next block from ctrl.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegMultiply : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegMultiply");

            // Both inputs start as 2 when the block is created in Awake.
            setTxbFromVar(1, "2");
            setTxbFromVar(2, "2");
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
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            runMain.calcMultiply(tgt, from1, from2);

            return ctrl.getRunNext();
        }

    }
}
