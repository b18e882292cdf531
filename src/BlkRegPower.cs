/*
 * Defines a power block. It passes a target register and two inputs, labelled X and Y, to
 * runMain.calcPower and then continues with the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegPower : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegPower");

            // The inputs carry fixed X and Y labels, which setControlsVisible turns on in addition
            // to the standard controls.
            lblFrom1.text = "X";
            lblFrom2.text = "Y";

            // Both inputs default to 2.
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
            setConrolsVisibleSub(true, false, false, true, true);

            CommonUnity.setCompActive(lblFrom1, true);
            CommonUnity.setCompActive(lblFrom2, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            runMain.calcPower(tgt, from1, from2);

            return ctrl.getRunNext();
        }

    }
}
