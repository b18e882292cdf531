/*
 * Defines a turtle block that passes two inputs labelled X and Y, plus a draw flag taken from a
 * drop-down, to runMain.ttlPos. It then returns the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLPos : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLPos");

            lblFrom1.text = "X";
            lblFrom2.text = "Y";
            // Both coordinates default to 0.
            setTxbFromVar(1, "0");
            setTxbFromVar(2, "0");

            initCmbSelect(CmbSelectList.cmbSelectListTTLDraw);
            lblSelect1.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblSelect_Draw");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, true, true);

            CommonUnity.setCompActive(lblFrom1, true);
            CommonUnity.setCompActive(lblFrom2, true);
            // All three labels set in Awake are made visible here, alongside the select and input
            // controls.
            CommonUnity.setCompActive(lblSelect1, true);
        }

        protected override void adjustControlPosAll()
        {
            // Two layout adjustments are applied in turn: fromLabel for the labelled inputs, then
            // selectUp for the drop-down.
            adjustControlPos(ENAdjustControlPos.fromLabel);
            adjustControlPos(ENAdjustControlPos.selectUp);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from1 = getFrom1Var();
            CLVar from2 = getFrom2Var();

            bool flgDraw;
            // This is the same exact "Yes" test as BlkTTLMove, so any other selection value
            // disables drawing.
            if (getSelectUniv() == "Yes") { flgDraw = true; }
            else { flgDraw = false; }

            runMain.ttlPos(from1, from2, flgDraw);

            return ctrl.getRunNext();
        }

    }
}
