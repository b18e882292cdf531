/*
 * Abstract base for toio cube blocks. runLogic first checks the connection status of
 * main.toioMain, and only when the cube is connected does it call the subclass's runLogicToio.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public abstract class BlkToioBase : BlkBase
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
            // When the cube is not connected, this returns null instead of a next block, and
            // runLogicToio is never called.
            if (main.toioMain.getToioConnectStatus() != ENToioConnectStatus.connected) { return null; }

            return runLogicToio(runMain, ctrl);
        }

        protected abstract BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl);
    }
}
