/*
 * Wait block. runPreProc records Time.realtimeSinceStartup. Each runLogic call then returns the
 * block itself until the first input value, read as milliseconds, has elapsed; after that it goes
 * on via getRunNext. A requested status other than none on RunMain ends the wait early.
 * getTimeToWait reports the seconds left, clamped at zero when notMinus is set.
 */
using ObdeMex;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ProgrammingBlock
{
    //ファンクションブロック
    /// <summary>
    /// スリープ文ブロック
    /// </summary>
    public class BlkCtrlSleep : BlkBase
    {
        /// <summary>
        /// Start time in seconds. It only holds a meaningful value after runPreProc has run.
        /// </summary>
        private float timeStartRunLogic = 0;

        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlSleep");

            blockRunSpeed = ENBlockRunSpeed.fast;

            setTxbFromVar(1, "1000");
        }

        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);
         }

        public override bool isWaitToFinishBlk()
        {
            return true;
        }

        public override void runPreProc(RunMain runMain, RunCtrl ctrl)
        {
            base.runPreProc(runMain, ctrl);
            timeStartRunLogic = Time.realtimeSinceStartup;
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            if (runMain.getRequestedStatus() != ENRequestedStatus.none)
            {
                return ctrl.getRunNext();
            }

            if(chkTimePassed(runMain))
            {
                return ctrl.getRunNext();
            }
            // Returning this keeps the block current, so it is run again on a later pass.
            return this;
        }

        private bool chkTimePassed(RunMain runMain)
        {
            if(getTimeToWait(runMain,false)<=0)
            {
                return true;
            }
            return false;
        }

        private float getSleepTime()
        {
            // Milliseconds to seconds: 1000 becomes 1.0 and 250 becomes 0.25.
            return (float)getFrom1Var().ToDouble()/1000;
        }

        public override float getTimeToWait(RunMain runMain, bool notMinus)
        {
            float timeToWait;
            // Example: start 10.0, sleep 1.5, now 10.6 gives 0.9 left. At 11.7 it gives -0.2,
            // which chkTimePassed treats as done.
            timeToWait = timeStartRunLogic + getSleepTime() - Time.realtimeSinceStartup;
            if (notMinus && timeToWait < 0)
            {
                timeToWait = 0;
            }
            return timeToWait;
        }
    }
}
