/*
 * Abstract base for turtle blocks. By default it shows one input, and its runLogic only returns
 * the next block, so each subclass overrides runLogic with its own call.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public abstract class BlkTTLBase : BlkBase
    {
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            return ctrl.getRunNext();
        }
    }
}
