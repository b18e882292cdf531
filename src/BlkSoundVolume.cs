/*
 * Defines a block that sets the sound volume. Its single input is converted with ToInt and passed
 * to runMain.soundVolumeSet, then the next block is returned.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkSoundVolume : BlkSoundBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconSoundVolume");

            // The volume input starts at 50. Its label text comes from the resource key below and
            // is placed above the input by adjustControlPosAll.
            setTxbFromVar(1, "50");
            lblFrom1.text = CommonSub.convResString("Res:Str_BlkSoundVolue_LblFrom1");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);

            CommonUnity.setCompActive(lblFrom1, true);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.lblFrom1AboveFrom1);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar xVar = getFrom1Var();

            // The value is passed on as an int with no range check in this block.
            int vol = xVar.ToInt();

            runMain.soundVolumeSet(vol);

            return ctrl.getRunNext();
        }
    }
}
