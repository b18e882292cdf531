/*
 * Defines a block that plays a sound chosen from a drop-down. The selected string is parsed to an
 * int index and passed to runMain.soundPlay, and then the next block is returned.
 */
using System;
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkSoundPlay : BlkSoundBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconSoundPlay");

            // The drop-down is filled from the sound list, and runLogic converts each selected
            // value with Convert.ToInt32.
            initCmbSelect(CmbSelectList.cmbSelectListSound);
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

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {

            string indStr = getSelectUniv();
            // Convert.ToInt32 throws FormatException for a non-numeric string and returns 0 for
            // null.
            int ind = Convert.ToInt32(indStr);

            runMain.soundPlay(ind);

            return ctrl.getRunNext();
        }
    }
}
