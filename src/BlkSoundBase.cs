/*
 * Abstract base for sound blocks. It supplies a default two-input layout and a runLogic that only
 * returns the next block; BlkSoundPlay and BlkSoundVolume each replace both.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public abstract class BlkSoundBase : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            return ctrl.getRunNext();
        }
    }
}
