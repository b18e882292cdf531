/*
 * Defines a mat rotation block. An input with a degree unit and a direction drop-down are sent
 * once to runMain.setToioMattRotate. BlkToioMattWaitBase then keeps the block current until the
 * cube reports the move ended or the wait runs out.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMattRotate : BlkToioMattWaitBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMattRotate");

            // Starts at 60 with the same cmbSelectListRotate drop-down as BlkTTLRotate, but the
            // unit label here is a literal degree sign.
            setTxbFromVar(1, "60");
            lblFrom1Unit.text = "°";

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
            adjustControlPos(ENAdjustControlPos.fromUnit);
            adjustControlPos(ENAdjustControlPos.selectUp);
        }

        protected override void runLogicToioMattWait(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from = getFrom1Var();

            bool flgRight;
            // Only the exact string "right" gives true; any other value, including null, gives
            // false.
            if (getSelectUniv() == "right") { flgRight = true; }
            else { flgRight = false; }

            runMain.setToioMattRotate(from, flgRight);
        }

    }
}
