/*
 * Block that plays a sound: on Awake it sets its icon and fills its selector with the sound
 * choices, only the selector is shown, and when run it turns the selected value into a sound
 * number for RunMain and returns the next block.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioSound : BlkToioBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconToioSound");
            initCmbSelect(CmbSelectList.cmbSelectListToioSound);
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
            String sndNumStr = getSelectUniv();
            // Convert.ToInt32 throws a FormatException on a non-numeric selection, so every
            // selector entry must be an integer string.
            int sndNum = Convert.ToInt32(sndNumStr);
            runMain.makeToioSound(sndNum);
            return ctrl.getRunNext();
        }
    }
}
