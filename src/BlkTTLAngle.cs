/*
 * Defines a turtle block that passes one input, shown with a degree unit label, to
 * runMain.ttlAngle and then continues with the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLAngle : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLAngle");

            // The angle starts at 0. The unit label text is loaded from resources and made visible
            // in setControlsVisible.
            setTxbFromVar(1, "0");
            lblFrom1Unit.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblUnit_Degree");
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
            // Uses the layout that includes the unit label beside the input.
            adjustControlPos(ENAdjustControlPos.fromUnit);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from1 = getFrom1Var();

            runMain.ttlAngle(from1);

            return ctrl.getRunNext();
        }
    }
}
