/*
 * Defines a turtle rotation block. An input with a degree unit and a direction drop-down become a
 * value and a right flag, which are passed to runMain.ttlRotate.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLRotate : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLRotate");

            // The angle starts at 60. The unit label and the drop-down label are both loaded from
            // resources.
            setTxbFromVar(1, "60");
            lblFrom1Unit.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblUnit_Degree");

            initCmbSelect(CmbSelectList.cmbSelectListRotate);
            lblSelect1.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblSelect_Rotate");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, true, false);

            CommonUnity.setCompActive(lblFrom1Unit, true);
            CommonUnity.setCompActive(lblSelect1, true);
        }

        protected override void adjustControlPosAll()
        {
            // Applies the fromUnit layout for the input and then the selectUp layout for the
            // drop-down, in that order.
            adjustControlPos(ENAdjustControlPos.fromUnit);
            adjustControlPos(ENAdjustControlPos.selectUp);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from = getFrom1Var();

            bool flgRight;
            // Only the exact string "right" sets flgRight; every other selection value, including
            // null, gives false.
            if (getSelectUniv() == "right") { flgRight = true; }
            else { flgRight = false; }

            runMain.ttlRotate(from, flgRight);

            return ctrl.getRunNext();
        }

    }
}
