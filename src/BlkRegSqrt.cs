/*
 * Defines a square-root block. One input and a target register go to runMain.calcSqrt, after which
 * execution moves to the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegSqrt : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegSqrt");

            // The single input defaults to 2; no second input is set up or shown.
            setTxbFromVar(1, "2");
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
            setConrolsVisibleSub(true, false, false, true, false);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar from = getFrom1Var();

            runMain.calcSqrt(tgt, from);

            return ctrl.getRunNext();
        }
    }
}
