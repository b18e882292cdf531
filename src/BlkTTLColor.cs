/*
 * Defines a block that sets the turtle's color from a drop-down of color names. The selection is
 * converted with CommonBlk.convColorStringToUnityColor and passed to runMain.ttl.setColor.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLColor : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLColor");

            initCmbSelect(CmbSelectList.cmbSelectListColor);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            // Only the drop-down is shown; this block reads no register or input value.
            setConrolsVisibleSub(false, false, true, false, false);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.selectOnly);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            Color color = CommonBlk.convColorStringToUnityColor(getSelectUniv());

            runMain.ttl.setColor(color);

            return ctrl.getRunNext();
        }

    }
}
