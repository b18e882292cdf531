/*
 * Abstract base for mat blocks that start a cube action and then wait. runPreProc stamps the start
 * time and arms a one-shot flag. The first runLogicToioMatt call sends the command through
 * runLogicToioMattWait, and later calls return this block until a request status is raised,
 * checkToioMattMoveEnd reports the end, or 10.5 seconds pass. runPreProc must run before runLogic,
 * or the command is never sent.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public abstract class BlkToioMattWaitBase : BlkToioMattBase
    {
        /// <summary>
        /// Real-time seconds at which runPreProc ran; the 10.5-second timeout is measured from this
        /// value.
        /// </summary>
        float timeStartRunLogic;
        /// <summary>
        /// Set true in runPreProc and cleared on first use, so the command goes out once per run.
        /// </summary>
        bool flgStartRunLogic;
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

        public override bool isWaitToFinishBlk() { return true; }

        public override void runPreProc(RunMain runMain, RunCtrl ctrl)
        {
            base.runPreProc(runMain, ctrl);

            timeStartRunLogic = Time.realtimeSinceStartup;
            flgStartRunLogic = true;
        }

        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            if (Settings.curToioMattID == -1) { throw new CLException("R1017_ToioMattNotSet"); }
            return runLogicToioMatt(runMain, ctrl);
        }

        protected override BlkBase runLogicToioMatt(RunMain runMain, RunCtrl ctrl)
        {
            if (flgStartRunLogic)
            {
                flgStartRunLogic = false;
                runLogicToioMattWait(runMain, ctrl);
            }

            // Any pending request status ends the wait at once and moves on to the next block.
            if (runMain.getRequestedStatus() != ENRequestedStatus.none) { return ctrl.getRunNext(); }

            if (chkTimePassed(runMain)) { return ctrl.getRunNext(); }
            // Returning this instead of the next block keeps this block as the one to be run
            // again.
            return this;
        }

        bool chkTimePassed(RunMain runMain)
        {
            // Passes notMinus as false, so a negative remainder counts as elapsed just as zero
            // does.
            if (getTimeToWait(runMain, false) <= 0) { return true; }
            return false;
        }

        public override float getTimeToWait(RunMain runMain, bool notMinus)
        {
            float timeToMove = 10.5f;

            if (runMain.checkToioMattMoveEnd()) { return 0; }

            // Example: a run started at 100.0 s and checked at 104.0 s gives 100.0 + 10.5 - 104.0
            // = 6.5 s left. Checked at 111.0 s it gives -0.5, which is clamped to 0 only when
            // notMinus is true.
            float timeToWait = (timeStartRunLogic + timeToMove) - Time.realtimeSinceStartup;
            if (notMinus && timeToWait < 0) { timeToWait = 0; }
            return timeToWait;
        }

        protected abstract void runLogicToioMattWait(RunMain runMain, RunCtrl ctrl);
    }
}
