/*
 * Abstract base for mat-based toio blocks. After BlkToioBase confirms the cube is connected,
 * runLogicToio throws CLException "R1017_ToioMattNotSet" when Settings.curToioMattID is -1;
 * otherwise it hands over to runLogicToioMatt.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public abstract class BlkToioMattBase : BlkToioBase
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

        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            if (Settings.curToioMattID == -1) { throw new CLException("R1017_ToioMattNotSet"); }
            return runLogicToioMatt(runMain, ctrl);
        }

        protected abstract BlkBase runLogicToioMatt(RunMain runMain, RunCtrl ctrl);
    }
}
