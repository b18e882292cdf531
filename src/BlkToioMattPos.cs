/*
 * Defines a mat block that sends X and Y values to runMain.setToioMattPos. The call is made once,
 * and BlkToioMattWaitBase then waits for the move to end or time out.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMattPos : BlkToioMattWaitBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMattPos");

            lblFrom1.text = "X";
            lblFrom2.text = "Y";

            // Both coordinates default to 10.
            setTxbFromVar(1, "10");
            setTxbFromVar(2, "10");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, true);

            CommonUnity.setCompActive(lblFrom1, true);
            CommonUnity.setCompActive(lblFrom2, true);
        }

        /// <summary>
        /// Unlike BlkTTLPos, there is no draw selection here; only the two coordinates are sent.
        /// </summary>
        protected override void runLogicToioMattWait(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            runMain.setToioMattPos(from1, from2);
        }
    }
}
