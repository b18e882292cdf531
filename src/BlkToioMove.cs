/*
 * Defines a block that passes two inputs, labelled with the Left and Right resource strings, to
 * runMain.moveToio. It then returns the next block straight away without waiting.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMove : BlkToioBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMove");

            lblFrom1.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblFrom_Left");
            lblFrom2.text = ObdeMex.CommonSub.getResourceString("Str_BlkBase_LblFrom_Right");

            // Both inputs start at 10.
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

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.fromLabel);
        }

        /// <summary>
        /// This block derives from BlkToioBase directly, so it needs only a connected cube and no
        /// mat ID.
        /// </summary>
        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            CLVar xLeft = getFrom1Var();
            CLVar xRight = getFrom2Var();

            runMain.moveToio(xLeft, xRight);

            return ctrl.getRunNext();
        }
    }
}
