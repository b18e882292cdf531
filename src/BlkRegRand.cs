/*
 * Defines a random-number block. It passes a target register and two inputs to runMain.setRand,
 * then returns the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegRand : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegRand");

            // The defaults of 1 and 6 are only the initial text; setRand decides how the pair is
            // used.
            setTxbFromVar(1, "1");
            setTxbFromVar(2, "6");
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
            // The flags set here match runLogic: one target register plus two inputs.
            setConrolsVisibleSub(true, false, false, true, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            runMain.setRand(tgt, from1, from2);

            return ctrl.getRunNext();
        }

    }
}
