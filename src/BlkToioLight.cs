/*
 * Defines a block that sets the cube's light from a color drop-down. The selection is converted
 * with the same CommonBlk.convColorStringToUnityColor used by BlkTTLColor before
 * runMain.setToioLight is called.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioLight : BlkToioBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioLight");

            // This block uses the list cmbSelectToioLightColor, which is separate from the turtle
            // color list, although both go through the same converter.
            initCmbSelect(CmbSelectList.cmbSelectToioLightColor);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, false, false);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.selectOnly);
        }

        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            string colorStr = getSelectUniv();

            runMain.setToioLight(CommonBlk.convColorStringToUnityColor(colorStr));

            return ctrl.getRunNext();
        }
    }
}
