/*
 * Defines a mat block that sends one angle value to runMain.setToioMattAngle. BlkToioMattWaitBase
 * handles waiting until the move ends or times out.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMattAngle : BlkToioMattWaitBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMattAngle");

            setTxbFromVar(1, "0");
            // The angle starts at 0. The unit label is a literal degree sign here, not a resource
            // string as in BlkTTLAngle.
            lblFrom1Unit.text = "°";
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);

            CommonUnity.setCompActive(lblFrom1Unit, true);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.fromUnit);
        }

        /// <summary>
        /// The base class calls this once per run and then keeps polling until the move finishes.
        /// </summary>
        protected override void runLogicToioMattWait(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from = getFrom1Var();

            runMain.setToioMattAngle(from);
        }
    }
}
