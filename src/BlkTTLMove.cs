/*
 * Defines a turtle move block. One input and a draw drop-down are passed to runMain.ttlMove, and
 * then the next block is returned.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLMove : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLMove");

            initCmbSelect(CmbSelectList.cmbSelectListTTLDraw);

            // The input starts at 50. The drop-down comes from cmbSelectListTTLDraw, and its label
            // comes from resources.
            setTxbFromVar(1, "50");
            lblSelect1.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblSelect_Draw");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, true, false);

            CommonUnity.setCompActive(lblSelect1, true);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.selectUp);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from1 = getFrom1Var();

            bool flgDraw;
            // The comparison is exact and case-sensitive: only the string "Yes" turns drawing on,
            // and any other selection, including null, gives false.
            if (getSelectUniv() == "Yes") { flgDraw = true; }
            else { flgDraw = false; }

            runMain.ttlMove(from1, flgDraw);

            return ctrl.getRunNext();
        }

    }
}
