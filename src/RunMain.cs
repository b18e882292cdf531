/*
 * Runs a block program in a Unity scene by stepping its blocks through a stack of per-call run
 * controls and showing the results on screen. A button or step request goes through run, which
 * checks that any toio, mat and text blocks can be used, and then to runSub. runSub either resumes
 * a paused run or resets all state and pushes the first control. The runResumeSub coroutine then
 * calls runBlkStep repeatedly, spacing steps by per-block waits or batching them when the view is
 * not updated. Blocks call back into the register, turtle, toio, console and sound methods, and
 * runStop clears the stack and restores the editor display.
 */
using ObdeMex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Point = System.Drawing.Point;

namespace ProgrammingBlock
{
    /// <summary>
    /// Holds the run state machine and all runtime state of one run: registers, turtle, shapes,
    /// sound and the run control stack. Both the coroutine and the UI event handlers change this
    /// state on Unity's main thread.
    /// </summary>
    public class RunMain : MonoBehaviour
    {
        private CanvMain main;
        /// <summary>
        /// Global "fastest" switch set from the toggle. setViewUpdate turns screen updates off
        /// while it is set, unless the run is stepping.
        /// </summary>
        private bool runSpeedFastest;
        /// <summary>
        /// Actual state of the run. It changes only through setRunningStatus, which also resets
        /// requestedStatus and updates the button images.
        /// </summary>
        private ENRunningStatus runningStatus;
        /// <summary>
        /// Pause or stop requested from the UI. It is acted on only at the start of the next block
        /// in runBlkOneStepBreakCheck, and every setRunningStatus call resets it to none.
        /// </summary>
        private ENRequestedStatus requestedStatus;
        System.Random random = new System.Random();

        /// <summary>
        /// Manager the run started from. runStop shows it again and then clears it.
        /// </summary>
        private BlkUserMng startingBlkUserMng;

        /// <summary>
        /// Live register array that blocks read and write through setReg, getReg and the calc
        /// methods.
        /// </summary>
        CLRegArray regs;
        /// <summary>
        /// Saved register snapshots, one per user block call in progress, pushed and popped in the
        /// same order as listRunCtrl grows and shrinks.
        /// </summary>
        private List<CLRegArray> listRegArrayPushPop = new List<CLRegArray>();
        /// <summary>
        /// Plain LIFO stack of managers, used only through pushRunBlkUserMng and popRunBlkUserMng.
        /// It is separate from listRunCtrl.
        /// </summary>
        private List<BlkUserMng> listRunBlkUserMng = new List<BlkUserMng>();
        public CLTTL ttl;
        /// <summary>
        /// Stack of run controls, one per active call layer. The last entry is the layer being
        /// stepped, and an empty stack means the run has finished.
        /// </summary>
        private ListRunCtrl listRunCtrl;
        private CLListShape listShapes;
        /// <summary>
        /// Whether the UI is refreshed as blocks run. Only setViewUpdate changes it, and it starts
        /// as true.
        /// </summary>
        bool flgViewUpdate = true;

        private Button btnRun;
        private Button btnRunPause;
        private Button btnRunStop;
        private Button btnRunStepin;
        private Button btnRunStepover;
        private Image pnlRowRunPause;
        private Toggle tglRunSpeedFastest;

        private Slider sldRunSpeed;
        private Image pnlRunSpeedDummy;

        /// <summary>
        /// Fixed length and volume passed with every toio note in makeToioSound.
        /// </summary>
        private int toioSoundLength = 1000;
        private int toioSoundVolume = 100;

        private int soundVolume;
        private float soundDuration;
        private float soundStartedTime;
        private bool flgSoundStopFast;
        private int cntSoundStop;
        /// <summary>
        /// Id of the note now sounding, or -1 when nothing plays. soundUpdate does nothing while it
        /// is -1.
        /// </summary>
        private int playingSoundId = -1;

        private enum ENPrepareToio_Status
        {
            no_toio,
            toio_connected,
            toio_connecting,
            toio_error,
        }

        /// <summary>
        /// Result of compareVar relative to the first operand: equal, large (first is greater),
        /// small (first is smaller), or diff when the two cannot be compared numerically or are
        /// unequal strings.
        /// </summary>
        private enum ENels
        {
            equal,
            large,
            small,
            diff,
        }

        /// <summary>
        /// Components are found by object name among this object's descendants, so renaming one in
        /// the scene leaves its field unset.
        /// </summary>
        void Awake()
        {
            // The registers, turtle, shapes and control stack are created once here and are only
            // cleared afterwards, never replaced.
            this.main = CanvMain.getCanvMain();

            regs = new CLRegArray();
            ttl = new CLTTL();
            listShapes = new CLListShape();
            listRunCtrl = new ListRunCtrl();

            pnlRowRunPause = CommonUnity.getCompDecendant<Image>(this.gameObject, "pnlRowRunPause");
            btnRun = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnRun");
            btnRunPause = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnRunPause");
            btnRunStop = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnRunStop");
            btnRunStepin = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnRunStepin");
            btnRunStepover = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnRunStepover");
            tglRunSpeedFastest = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglRunSpeedFastest");
            pnlRunSpeedDummy = CommonUnity.getCompDecendant<Image>(this.gameObject, "pnlRunSpeedDummy");
            sldRunSpeed = CommonUnity.getCompDecendant<Slider>(this.gameObject, "sldRunSpeed");

            // runWait above 6 is value * (value - 6) (see sldRunSpeed_ValueChanged), so the slider takes the value back.
            sldRunSpeed.value = Settings.runWait > 6 ? 3f + (float)Math.Sqrt(9f + Settings.runWait) : Settings.runWait;
        }

        void Start()
        {
        }

        void Update()
        {
            // Drives the note fade-out each frame, so sound keeps stopping even when no program is
            // running.
            soundUpdate();
        }
        public CLListShape getListShapes()
        {
            return listShapes;
        }

        public void changeUserLevel()
        {
            // Only the advanced level keeps the pause, stepping and speed controls. Other levels
            // also have "fastest" forced off, so their runs always update the view.
            bool flgAdvanced = (Settings.userLevel == Settings.CUserLevel_Advanced);

            // 上級者を覗いて、停止と自動動作を隠す
            CommonUnity.setCompActive(pnlRowRunPause, flgAdvanced);
            CommonUnity.setCompActive(btnRunStepin, flgAdvanced);
            CommonUnity.setCompActive(btnRunStepover, flgAdvanced);
            CommonUnity.setCompActive(btnRunPause, flgAdvanced);

            // 上級者を覗いて、速度設定をしないように！
            if (flgAdvanced == false)
            {
                tglRunSpeedFastest.isOn = false;
            }
            CommonUnity.setCompActive(tglRunSpeedFastest, flgAdvanced);
            CommonUnity.setCompActive(pnlRunSpeedDummy, flgAdvanced);

        }

        // https://www.sejuku.net/blog/22174
        public void run(ENRunningMode mode)
        {
            // Prerequisite checks happen in order, and the first one that fails shows its message
            // and cancels the run before any state is reset.
            if (main.getListBlkUserMng().chkExistTxtBlock())
            {
                CommonBlk.subMessage("R1025_TxtNotSupported");
                return;
            }

            if (main.getListBlkUserMng().chkExistToioBlock())
            {
                if (Settings.flgUseToioBlocks==false)
                {
                    CommonBlk.subMessage("R1026_ToioNotUseToio");
                    return;
                }

                if (getToioConnectStatus() != ENToioConnectStatus.connected)
                {
                    CommonBlk.subMessage("R1021_ToioNotConnected");
                    return;
                }

                // runInit前に、toio開始
                main.toioMain.initToRun();
            }

            if (main.getListBlkUserMng().chkExistToioMattBlock())
            {
                if (Settings.curToioMattID == ToioMatt.CToioMattID_NotSet)
                {
                    CommonBlk.subMessage("R1017_ToioMattNotSet");
                    return;
                }
            }

            runSub(mode);
        }

        private void prepareToioCallback(ENRunningMode mode )
        {
            main.toioMain.initToRun();
            runSub(mode);
        }

        /// <summary>
        /// Any exception from initialising or from the synchronous part of the first resume is
        /// shown and ends the run through runStop. Later step errors are caught inside the
        /// coroutine.
        /// </summary>
        private void runSub(ENRunningMode mode)
        {
            try
            {
                // A paused run with layers left continues where it stopped. Every layer takes the
                // new mode, so pressing step-in while paused keeps stepping from the current
                // block.
                if (getRunningStatus() == ENRunningStatus.pause && listRunCtrl.Count > 0)
                {
                    // pause->再実行
                    setRunningStatus(ENRunningStatus.running);
                    listRunCtrl.setRunningModeAll(mode);
                    runResume();
                }
                else
                {
                    // 初期化しつつ、ランしましょう
                    if (runInit(mode) == false)
                    {
                        runStop(); // 異常発生
                        return;
                    }
                    runResume();

                }
            }
            catch (Exception e)
            {
                CommonBlk.subMessage("ブロック実行中エラー" + e.Message, e.ToString());
                runStop();
            }
        }

        /// <summary>
        /// clearAll must come first because it empties listRunCtrl and sets the status to none. The
        /// status is then set to running before the first layer is pushed for the manager being
        /// edited.
        /// </summary>
        public bool runInit(ENRunningMode mode)
        {
            clearAll(true);

            setRunningStatus(ENRunningStatus.running);

            BlkUserMng mngRunFirst = main.getCurBlkUserMng();
            startingBlkUserMng = mngRunFirst;

            listRunCtrl.addNewRunCtrl(mngRunFirst, mode ,null);

            // プログラム初期化時処理
            runInitProgram();

            return true;
        }

        private void runInitProgram()
        {
            initBlkCtrlArrow();
            soundInit();
        }

        private void runResume()
        {
            StartCoroutine(this.runResumeSub());
        }
        /// <summary>
        /// Coroutine that advances the program until the stack empties or the status leaves
        /// running. When the view is not updated it runs many steps per frame. Otherwise it runs
        /// one step and then yields for a computed wait, so the user can see each block.
        /// </summary>
        private IEnumerator runResumeSub()
        {
            if (listRunCtrl.Count != 0)
            {
                // Recomputes the view flag for the new top layer before the first step.
                this.setViewUpdate();
            }

            while (listRunCtrl.Count != 0)
            {
                try
                {
                    if (getViewUpdate() == false)
                    {
                        // A batch is limited to 20 ms of real time or 100000 steps, and it also
                        // ends when the status stops being running. For example, a tight loop of
                        // register blocks with the view off runs until 20 ms have passed and then
                        // yields one frame, which keeps the editor responsive.
                        float timeBatchStart = Time.realtimeSinceStartup;

                        for (int cntAllLoop = 0;
                            (Time.realtimeSinceStartup - timeBatchStart < 0.02f)
                            && (cntAllLoop < 100000)
                            && (this.getRunningStatus() == ENRunningStatus.running);
                            cntAllLoop++)
                        {
                            runBlkStep();
                            // Leaves the batch early when the block about to run asks for an
                            // interval, so its timing is not squeezed into one frame.
                            if (this.checkNeedInterval(false) == true)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        runBlkStep();
                    }
                }
                catch (CLException e)
                {
                    CommonBlk.subMessage(e.Message, e.ToString());
                    this.setRunningStatus(ENRunningStatus.none);
                }
                catch (Exception e)
                {
                    CommonBlk.subMessage("R1901_RUNErrorOther", e.ToString());
                    this.setRunningStatus(ENRunningStatus.none);
                }


                // The wait applies only while still running. A block that waits to finish gets up
                // to 0.1 s per poll, and with the view on the per-block display delay is added.
                // For example, a normal-speed block with runWait 16 waits 0.05 * 16 = 0.8 s.
                if (this.getRunningStatus() == ENRunningStatus.running && listRunCtrl.Count != 0)
                {
                    RunCtrl ctrl = listRunCtrl.getLastRunCtrl();
                    var waitTime = 0f;
                    // Waits are added once the current block is started (marked as running) and
                    // before it runs, and while a block waits to finish.
                    if (ctrl != null &&
                        ctrl.getRunningStepInBlk() == ENRunningStepInBlk.started)
                    {
                        if (chkWaitToFinishRunning() == true)
                        {
                            waitTime += getWaitToFinishWaitTime();
                        }
                        if (getViewUpdate())
                        {
                            if (ctrl.curr != null)
                            {
                                waitTime += getRunWaitTime(ctrl.curr);
                            }
                        }
                    }

                    // Toio blocks are never repeated faster than every 0.1 s, even with the view
                    // off.
                    if (ctrl.curr != null && ctrl.curr.isToioBlk() && waitTime < 0.1f)
                    {
                        waitTime = 0.1f;
                    }

                    if (waitTime != 0f)
                    {
                        yield return new WaitForSeconds(waitTime);
                    }
                    else
                    {
                        // A zero wait still yields one frame, so the loop never blocks Unity's
                        // main thread.
                        yield return null;
                    }
                }
                else
                {
                    break;
                }

            }
            // Forces a display refresh at the end, because the view may have been off during
            // batched steps.
            this.setViewUpdate(); // ビュー有効に！
            disp(false);

            // なんらかの理由で終了した場合の処理
            if (getRunningStatus() == ENRunningStatus.none || listRunCtrl.Count == 0)
            {
                // 終了時処理
                this.runStop();
            }
        }

        private bool checkNeedInterval(bool isNeedFixedInterval = false)
        {
            // True only when the top layer sits between blocks (init or ended) and the block that
            // just ran asks for an interval. The flag passed in is forwarded to that block
            // unchanged.
            RunCtrl ctrl = listRunCtrl.getLastRunCtrl();

            if (ctrl != null && ctrl.curr != null)
            {
                if (ctrl.getRunningStepInBlk() == ENRunningStepInBlk.init ||
                    ctrl.getRunningStepInBlk() == ENRunningStepInBlk.ended
                    )
                {
                    if (ctrl.curr.isNeedInterval(isNeedFixedInterval))
                    {
                        return true;
                    }
                }

            }
            return false;

        }

        private void runBlkStep()
        {
            // Advances the top layer by one phase of the per-block cycle: init or ended, then
            // started, then either ended or blkUserStarted for a user block call.
            RunCtrl ctrl = listRunCtrl.getLastRunCtrl();

            // nextがnullだとスキップ
            if (ctrl.getRunningStepInBlk() == ENRunningStepInBlk.init &&
                ctrl.next == null)
            {
                // A layer with no first block is dropped at once. If it was the last layer, the
                // run ends.
                listRunCtrl.removeLast(); // 最後を消す
                if (listRunCtrl.Count == 0)
                {
                    this.setRunningStatus(ENRunningStatus.none);
                }
                return;
            }

            // init and ended both move to the next block: prev takes curr and curr takes next, and
            // then the block's pre-processing runs before it is marked started and checked for
            // pause, stop, stepping and breakpoints.
            switch (ctrl.getRunningStepInBlk())
            {
                case ENRunningStepInBlk.ended:
                case ENRunningStepInBlk.init:
                    ctrl.prev = ctrl.curr;
                    ctrl.curr = ctrl.next;
                    ctrl.curr.runPreProc(this, ctrl);

                    this.setViewUpdate();
                    ctrl.setRunningStepInBlk(ENRunningStepInBlk.started);

                    runBlkOneStepBreakCheck(ctrl);
                    break;
                case ENRunningStepInBlk.started:
                    // ブロック処理の参照
                    if (ctrl.curr.GetType() == typeof(BlkUser))
                    {
                        // A user block does not run itself. It pushes a new layer for its manager,
                        // and this layer waits in blkUserStarted until that inner layer is removed
                        // and this layer becomes the top again.
                        runBlkOneStepBlkUserStart(ctrl);
                        ctrl.setRunningStepInBlk(ENRunningStepInBlk.blkUserStarted);
                        break;
                    }

                    // run returns the following block. A block that is still finishing returns
                    // itself, so it stays in started and its post-processing is delayed until a
                    // later step.
                    ctrl.next = ctrl.next.run(this, ctrl);
                    if (this.chkWaitToFinishRunning()==false)
                    {
                        ctrl.setRunningStepInBlk(ENRunningStepInBlk.ended);
                        ctrl.curr.runPostProc(this, ctrl);
                    }

                    // Drops the layer once it has no next block, and ends the run when no layers
                    // remain.
                    runBlkOneStepLayerEndCheck(ctrl);
                    break;
                case ENRunningStepInBlk.blkUserStarted:
                    // Reached only after the called layer has been removed. Registers are restored
                    // and the caller's next block is computed before its post-processing runs.
                    runBlkOneStepBlkUserEnded(ctrl);

                    ctrl.curr.runPostProc(this, ctrl);
                    ctrl.setRunningStepInBlk(ENRunningStepInBlk.ended);

                    runBlkOneStepLayerEndCheck(ctrl);
                    break;
            }
        }


        private void runBlkOneStepBreakCheck(RunCtrl ctrl)
        {
            // A pause request is ignored inside a layer run at its own fastest speed. It pauses
            // only in a visible layer, and it marks the next block as the one running.
            var status = this.getRequestedStatus();
            switch (status)
            {
                case ENRequestedStatus.pause:
                    if (ctrl.getBlkUserFastest() == false)
                    {
                        this.setRunningStatus(ENRunningStatus.pause);
                        ctrl.mng.showInForm(false); // 画面の切り替え＆リフレッシュ
                        ctrl.next.setBlkStatus(ENBlkStatusSetting.running);
                        return;
                    }
                    break;

                // Stop ends at once with status none. The coroutine then leaves its loop and calls
                // runStop.
                case ENRequestedStatus.stop:
                    this.setRunningStatus(ENRunningStatus.none);
                    return;
            }

            var mode = ctrl.getRunningMode();
            // In stepping modes every block start pauses, so each press of step-in or step-over
            // runs exactly one block start.
            if (mode == ENRunningMode.stepin || mode == ENRunningMode.stepover)
            {
                this.setRunningStatus(ENRunningStatus.pause);
                ctrl.curr.setBlkStatus(ENBlkStatusSetting.running); // 実行中を示す線をつけておく
                return;
            }

            if (ctrl.curr.getFlgBreakPoint())
            {
                // 中断
                this.setRunningStatus(ENRunningStatus.pause);
                ctrl.mng.showInForm(false); // 画面の切り替え＆リフレッシュ
                ctrl.curr.setBlkStatus(ENBlkStatusSetting.running); // 実行中を示す線をつけておく
                return;
            }
            return;
        }

        private void runBlkOneStepLayerEndCheck(RunCtrl ctrl)
        {
            // The Count check keeps removeLast from running on an empty stack.
            if (ctrl.next == null && listRunCtrl.Count != 0)
            {
                listRunCtrl.removeLast(); // 最後を消す
            }

            if (listRunCtrl.Count == 0)
            {
                this.setRunningStatus(ENRunningStatus.none);
            }
            return;
        }


        /// <summary>
        /// Enforces the call depth limit before pushing. For example, with maxBlkUserCall 10 and 10
        /// layers already active, the call throws and the coroutine reports it.
        /// </summary>
        private void runBlkOneStepBlkUserStart(RunCtrl ctrl)
        {
            ENRunningMode mode = ctrl.getRunningMode();

            if (listRunCtrl.Count >= Settings.maxBlkUserCall)
            {
                throw new CLException("R1004_MaxBlkUserCall", Settings.maxBlkUserCall);
            }

            BlkUserMng mngNext = ctrl.curr.getBlkUserMng();

            // Step-over runs the called blocks in normal mode, and step-in keeps stepping inside
            // them.
            if (mode == ENRunningMode.stepover || mode == ENRunningMode.normal) // normal(0)
            {
                listRunCtrl.addNewRunCtrl(mngNext, ENRunningMode.normal, ctrl);
            }
            else
            {
                listRunCtrl.addNewRunCtrl(mngNext, ENRunningMode.stepin, ctrl);
            }

            // 変数の退避
            this.pushRegs();

            // ビュー完全無効!
            // 画面更新で、めっちゃ遅い。。

            // 子供までブロック表示をやめる
            mngNext.getPanelBlks().clearDispAll(false, false, false);

            // Re-evaluates the view flag for the new top layer, which may be a fastest layer,
            // before deciding whether to show its blocks.
            this.setViewUpdate();
            if (this.getViewUpdate())
            {
                mngNext.showInForm(false); // さっそく新規開始する？
            }
            return;
        }

        private void runBlkOneStepBlkUserEnded(RunCtrl ctrl)
        {
            // Clears the called manager's block display and shows the caller's manager again when
            // the view is on.
            BlkUserMng mngNext = ctrl.curr.getBlkUserMng();

            mngNext.getPanelBlks().clearDispAll(false, false, false);

            if (this.getViewUpdate())
            {
                ctrl.mng.showInForm(false);
            }

            this.setViewUpdate();

            // Restores the caller's registers while keeping values the callee marked as return
            // registers. See CLRegArray.popCopy.
            this.popRegs();
            if (this.getViewUpdate())
            {
                ctrl.curr.setBlkStatus(ENBlkStatusSetting.running); // 呼出元を 元に戻す
            }
            ctrl.next = ctrl.getRunNext(); // 呼出元のブロックに辿り着く
            return;

        }
        /// <summary>
        /// A block is treated as still finishing only when it is started and its next block is
        /// itself. Any other case lets execution move on.
        /// </summary>
        private bool chkWaitToFinishRunning()
        {
            RunCtrl ctrl = listRunCtrl.getLastRunCtrl();
            if (ctrl == null || ctrl.curr == null ||
                ctrl.curr.isWaitToFinishBlk() == false)
            {
                return false;
            }

            //　自動動作中で、まだブロック開始中なら、
            // 次の動作の開始処理と同時しないように！
            if (ctrl.getRunningStepInBlk() != ENRunningStepInBlk.started)
            {
                return false;
            }

            // 動作終了待を実施しない条件は、
            // ・次のブロックが存在しない
            // ・次のブロックが異なる
            if (ctrl.next == null || ctrl.curr != ctrl.next)
            {
                return false;
            }

            return true;
        }

        private float getWaitToFinishWaitTime()
        {
            // The wait is capped at 0.1 s, so a block that waits to finish is polled at least that
            // often and does not sleep past its end.
            RunCtrl ctrl = listRunCtrl.getLastRunCtrl();
            float waitTime = 0f;
            if (ctrl != null && ctrl.curr != null)
            { 
                waitTime = Mathf.Min(0.1f, ctrl.curr.getTimeToWait(this,true));
            }

            return waitTime;
        }

        public void runRequestPause()
        {
            if (this.runningStatus == ENRunningStatus.running)
            {
                this.setRequestedStatus(ENRequestedStatus.pause);
            }
        }
        public void runRequestStop()
        {
            // A running program stops at its next block start. A paused or idle one is torn down
            // at once.
            if (this.runningStatus == ENRunningStatus.running)
            {
                this.setRequestedStatus(ENRequestedStatus.stop);
                return;
            }
            else
            {
                runStop();
            }
        }

        public void runStop()
        {
            // Clearing the stack first keeps a coroutine that is still alive from taking any more
            // steps.
            listRunCtrl.clear();

            BlkUserMng showInFormMng; // 終了時に 表示したいブロック

            if (startingBlkUserMng != null)
            {
                showInFormMng = startingBlkUserMng;
                startingBlkUserMng = null;
            }
            else
            {
                showInFormMng = main.getListBlkUserMng().getMngMain();
            }


            // Display of every manager is cleared, not only the one that was running, because
            // nested calls may have shown several of them.
            foreach (BlkUserMng mng in main.getListBlkUserMng())
            {
                mng.getPanelBlks().clearDispAll(true, false, true);
            }

            showInFormMng.showInForm(false); // 画面の切り替え＆リフレッシュ

            runStopProgram();

            this.setRunningStatus(ENRunningStatus.none);

        }
        private void runStopProgram()
        {
            endBlkCtrlArrow();
            soundStopFast();
            // finishRunToio is called by name after 0.1 s, so renaming that method breaks toio
            // shutdown without a compile error.
            Invoke("finishRunToio", 0.1f);
        }

        public float getRunWaitTime(BlkBase blk)
        {
            // Returns zero whenever the view is off, so hidden steps never add delay.
            if (this.getViewUpdate() == false)
            {
                return 0f;
            }

            ENBlockRunSpeed speed = blk.blockRunSpeed;

            float baseWaitTime = 0.05f;
            switch (speed)
            {
                case ENBlockRunSpeed.fast: baseWaitTime = 0.02f; break;
                case ENBlockRunSpeed.normal: baseWaitTime = 0.05f; break;
                case ENBlockRunSpeed.slow: baseWaitTime = 0.1f; break;
            }
            // For example, a slow block with runWait 4 waits 0.1 * 4 = 0.4 s. The default of 0.05
            // applies to any speed value not listed.
            return baseWaitTime * Settings.runWait;
        }



        public void clearAll(bool flgDisp)
        {
            // The turtle, shapes, registers and console are reset together, and the run stack is
            // emptied last so the status ends as none.
            initTTLShapes();
            clearAllRegs();
            clearConsole(false);
            if (flgDisp)
            {
                disp(true);
            }
            listRunCtrl.clear();
            this.setRunningStatus(ENRunningStatus.none);
        }

        public bool setRunSpeedFastest(bool check)
        {
            // Returns the previous value.
            var flgReturn = runSpeedFastest;

            runSpeedFastest = check;

            return flgReturn;
        }

        private bool getRunSpeedFastest()
        {
            return runSpeedFastest;
        }


        public void setRunningStatus(ENRunningStatus status)
        {

            // Setting a status always discards any pending request, so a pause or stop request
            // never outlives a status change.
            this.runningStatus = status;
            this.setRequestedStatus(ENRequestedStatus.none);

            this.showRunningStatus(status);
        }
        public void setRequestedStatus(ENRequestedStatus status)
        {
            this.requestedStatus = status;
        }
        public ENRunningStatus getRunningStatus()
        {
            return (this.runningStatus);
        }
        public ENRequestedStatus getRequestedStatus()
        {
            return (this.requestedStatus);
        }

        public void pushRunBlkUserMng(BlkUserMng mng)
        {
            listRunBlkUserMng.Add(mng);
        }

        /// <summary>
        /// LIFO pop that returns null instead of throwing when the stack is empty.
        /// </summary>
        public BlkUserMng popRunBlkUserMng()
        {
            // RunBlkUserMngに値が格納されているかどうかを判断して、格納値を返す
            int cnt = listRunBlkUserMng.Count;
            if (cnt == 0)
            {
                return null;
            }
            BlkUserMng mng = listRunBlkUserMng[cnt - 1];
            listRunBlkUserMng.RemoveAt(cnt - 1);
            return mng;
        }


        public void cancelByEscape()
        {
            // escキーでランを中断する
            if (this.runningStatus == ENRunningStatus.running)
            {
                this.runRequestPause();
            }
        }


        // ---------- 矢印ブロック

        private void initBlkCtrlArrow()
        {
            // The arrow keyboard is shown only if some manager's main block list has an arrow
            // block. endBlkCtrlArrow hides it on every stop.
            if (checkBlkCtrlArrowExist())
            {
                main.pnlArrowKeyboard.showKeyboard(true);
            }
        }

        private bool checkBlkCtrlArrowExist()
        {
            foreach (BlkUserMng mng in main.getListBlkUserMng())
            {
                foreach (BlkBase blk in mng.getListBlocksMain())
                {
                    // Exact type match, so subclasses of BlkCtrlArrow are not counted.
                    if (blk.GetType() == typeof(BlkCtrlArrow))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        private void endBlkCtrlArrow()
        {
            main.pnlArrowKeyboard.showKeyboard(false);
        }

        public bool checkArrowPressed(ENArrowKeyboardKey key)
        {
            return main.pnlArrowKeyboard.checkArrowPressed(key);
        }

        // ---------- 画面反映・ビューのアップデート
        public void disp(bool redraw)
        {
            dispRegs();
            dispTTL();
            dispMesh();
            if (redraw)
            {
                main.pnlDrawAreaMain.redrawShapeAll();
            }
        }

        /// <summary>
        /// Decides whether the screen follows execution. It starts from true, turns false for a
        /// fastest top layer or global fastest mode, and is forced back to true for stepping modes
        /// and whenever the run is not running. Later checks override earlier ones, so their order
        /// matters.
        /// </summary>
        public void setViewUpdate()
        {
            RunCtrl ctrl = listRunCtrl.getLastRunCtrl();
            bool flgUpdate = true;
            if (ctrl != null)
            {
                if (ctrl.getBlkUserFastest()==true)
                {
                    flgUpdate = false;
                }
            }

            if (getRunSpeedFastest())
            {
                flgUpdate = false;
            }

            if (ctrl != null)
            {
                if (ctrl.getRunningMode()==ENRunningMode.stepin ||
                    ctrl.getRunningMode()==ENRunningMode.stepover
                     )
                {
                    flgUpdate = true;
                }
            }


            if (getRunningStatus() != ENRunningStatus.running)
            {
                // 念のため
                flgUpdate = true;
            }


            // Work is done only when the flag changes. Turning the view on redraws the turtle and
            // run markers. Turning it off hides the turtle and clears the top layer's block
            // display.
            if (flgViewUpdate != flgUpdate)
            {

                flgViewUpdate = flgUpdate;
                if (flgUpdate)
                {
                    dispTTL();
                    showRunStatusAll(); // 画面リフレッシュ
                }
                else
                {
                    hideTTL();
                    if (ctrl != null)
                    {
                        ctrl.mng.getPanelBlks().clearDispAll(false, false, false);
                    }
                }
            }

        }

        public bool getViewUpdate()
        {
            return flgViewUpdate;
        }

        // --------- ブロックの実行時ステータス（現在実行中ですよの表示）
        // 画面表示順序の都合上、pnlBlockMainの子がBlkBaseの前提
        public void showRunStatus(BlkBase blk, ENOnOffToggle oft, string strStatus)
        {
            if (this.getViewUpdate() == false)
            {
                return;
            }
            blk.showRunStatusString(oft, strStatus);
        }

        public void showRunStatusAll()
        {
            // Redraws the run status of every block in every active layer, from the bottom layer
            // to the top.
            foreach (RunCtrl ctrl in this.listRunCtrl)
            {
                foreach (BlkBase blk in ctrl.mng.getListBlocksMain())
                {
                    blk.showRunStatus(this, ctrl);
                }
            }
        }

        //
        // ----------- ブロック上　Regレジスタ変数関連

        // 初期化上画面を 1個だけ増やしたい場合などに利用
        public void setNumRegCur(int num, bool force)
        {
            int usingRegMax = main.getListBlkUserMng().getUsedRegMax();
            // The register count can shrink only down to one more than the highest register in
            // use, unless force is set. For example, with register 4 in use, a request for 3 is
            // ignored and a request for 5 is applied.
            if (num < usingRegMax + 1 && force==false)
            {
                return; // メイン以下のブロックで使っている数より少ない場合は、更新しない
            }

            Settings.numRegCur = num;
            // 存在するユーザクラスの変数対応表★を更新する
            main.getListBlkUserMng().setNumReg();

            // 画面にレジスタを反映させる
            main.pnlRegAreaMain.dispRegs(true, true);
        }

        private void dispRegs()
        {
            main.pnlRegAreaMain.dispRegs(false, this.getViewUpdate()); // 画面にレジスタを反映させる
        }


        /// <summary>
        /// The register index is not checked here. An index outside the array raises an exception
        /// that the coroutine reports as a run error.
        /// </summary>
        public void setReg(int varIndex, CLVar var)
        {
            regs[varIndex].copy(var);
        }

        public void setReg(int varIndex, long value)
        {
            regs[varIndex].setVar(value);
        }
        public void setReg(int varIndex, double value)
        {
            regs[varIndex].setVar(value);
        }

        public void setReg(int varIndex, string value)
        {
            regs[varIndex].setVar(value);
        }

        public CLVar getReg(int varIndex)
        {
            return new CLVar(regs[varIndex]);
        }

        public void calcAdd(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcAddition(var1, var2));
        }

        public void calcSubtract(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcSubtract(var1, var2));
        }
        public void calcMultiply(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcMultiply(var1, var2));
        }
        public void calcDevide(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcDevide(var1, var2));
        }
        public void calcModulo(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcModulo(var1, var2));
        }
        public void calcPower(int varIndex, CLVar var1, CLVar var2)
        {
            setReg(varIndex, CLVar.calcPower(var1, var2));
        }

        public void calcSqrt(int varIndex, CLVar var)
        {
            setReg(varIndex, CLVar.calcSqrt(var));
        }


        private void clearAllRegs()
        {
            listRegArrayPushPop.Clear();
            regs.clearAll();
        }

        private void pushRegs()
        {
            // Saves a full copy of every register and its return flag, so changes made by the
            // called blocks can be undone on return.
            CLRegArray copy = new CLRegArray();
            copy.copy(regs);
            listRegArrayPushPop.Add(copy);
        }

        private void popRegs()
        {
            if (listRegArrayPushPop.Count == 0)
            {
                // An empty snapshot stack means a pop without a matching push, and it is raised as
                // an ordinary run error.
                throw new System.Exception("popRegs Somthing Wrong ? ");
            }
            CLRegArray copy = listRegArrayPushPop[listRegArrayPushPop.Count - 1];
            listRegArrayPushPop.RemoveAt(listRegArrayPushPop.Count - 1);

            regs.popCopy(copy);

            // 要注意! refalgもパラメータの指定どおりということ！

        }

        public void setFlgRegsReturn(int regno, bool flg = true)
        {
            regs.setFlgReturn(regno, flg);
        }

        public bool compareReg(int varIndex, CLVar varComp, string compareSign)
        {
            // The register is compared with varComp as the first operand. So EQ and NE test
            // equality, LT and LE hold when the register is greater than (or equal to) varComp,
            // and ST and SE hold when it is smaller. Ordering tests throw R1001_Compare when the
            // values cannot be compared.
            CLVar var = regs[varIndex];

            bool flgRet = false;
            ENels els = compareVar(var, varComp);

            switch (compareSign)
            {
                case "EQ": if (els == ENels.equal) { flgRet = true; } break;
                case "NE": if (els != ENels.equal) { flgRet = true; } break;
                case "LT": if (els != ENels.diff) { flgRet = (els == ENels.large) ? true : false; } else { throw new CLException("R1001_Compare"); } break;
                case "ST": if (els != ENels.diff) { flgRet = (els == ENels.small) ? true : false; } else { throw new CLException("R1001_Compare"); } break;
                case "LE": if (els != ENels.diff) { flgRet = (els == ENels.large || els == ENels.equal) ? true : false; } else { throw new CLException("R1001_Compare"); } break;
                case "SE": if (els != ENels.diff) { flgRet = (els == ENels.small || els == ENels.equal) ? true : false; } else { throw new CLException("R1001_Compare"); } break;
                default: CommonBlk.showInternalErr("おかしい", "compareReg"); break;
            }

            return flgRet;
        }

        private ENels compareVar(CLVar var1, CLVar var2)
        {
            ENels els;
            // With a numeric left value the right one must convert to double. With a string on the
            // right and a non-numeric left, only string equality is decided. Otherwise the left
            // must convert. For example, "abc" against "abc" gives equal, and 3 against "x" gives
            // diff.
            if (var1.getVarType() == ENVarType.Int || var1.getVarType() == ENVarType.Dbl)
            {
                if (var2.chkToDouble() == false)
                {
                    els = ENels.diff;
                    return els;
                }
            }
            else if (var2.getVarType() == ENVarType.Str)
            {
                if (var1.getStr() == var2.getStr())
                {
                    els = ENels.equal;
                }
                else
                {
                    els = ENels.diff;
                }
                return els;
            }
            else
            {
                if (var1.chkToDouble() == false)
                {
                    els = ENels.diff;
                    return els;
                }
            }

            double dblCompLeft = var1.ToDouble();
            double dblCompRight = var2.ToDouble();

            // For example, 5 against 2.5 gives large and 2 against 2.0 gives equal, because both
            // sides are compared as doubles.
            if (dblCompLeft == dblCompRight)
            {
                els = ENels.equal;
            }
            else if (dblCompLeft < dblCompRight)
            {
                els = ENels.small;
            }
            else
            {
                els = ENels.large;
            }
            return els;
        }


        public void setRand(int varIndex, CLVar var1, CLVar var2)
        {
            int minVal, maxVal, randVal;
            // The bounds are converted with ToInt, and a lower bound above the upper one throws
            // with both values in the message.
            if (var1.ToInt() <= var2.ToInt())
            {
                minVal = var1.ToInt();
                maxVal = var2.ToInt();
            }
            else
            {
                throw new CLException(CommonBlk.convMsgIDToString("R1023_RandNumberError", var1.ToString(), var2.ToString()));
            }

            // Random.Next excludes its upper bound, so adding 1 makes the range inclusive. For
            // example, 1 and 6 give any of 1 through 6.
            randVal = random.Next(minVal, maxVal + 1);
            setReg(varIndex, new CLVar(randVal));
        }

        // ----------- TTL

        public void dispTTL()
        {
            if (this.getViewUpdate())
            {
                // The turtle is drawn only while the view is on. setViewUpdate redraws it when the
                // view is turned back on.
                main.pnlDrawAreaMain.drawTTL(ttl.pos, ttl.angle.ToDouble());
            }
        }

        public void hideTTL()
        {
            main.pnlDrawAreaMain.hideTTL();
        }

        private void initTTL()
        {
            ttl.ttlInit();
            this.dispTTL();
        }


        public void clearShapes()
        {
            listShapes.clear();
            main.pnlDrawAreaMain.redrawShapeAll();
        }

        public void initTTLShapes()
        {
            this.clearShapes();
            this.initTTL();
        }

        private void dispMesh()
        {
            if (this.getViewUpdate())
            {
                main.pnlDrawAreaMain.redrawMesh();
            }
        }

        public void ttlMove(CLVar var, bool flgDraw)
        {
            STPointD pos0 = ttl.pos;
            STPointD pos1;
            pos1 = default(STPointD);

            // Heading 0 points along +Y and increases clockwise. For example, with angle 0 and a
            // distance of 10 the turtle moves from (0,0) to (0,10), and with angle 90 it moves to
            // (10,0).
            double dblAngle = convAngleRad(ttl.angle.ToDouble());
            pos1.X = ttl.pos.X + Math.Cos(dblAngle) * var.ToDouble();
            pos1.Y = ttl.pos.Y + Math.Sin(dblAngle) * var.ToDouble();

            ttl.pos = pos1;
            if (flgDraw)
            {
                // Only the new line is added and drawn, not the whole shape list, so long drawings
                // stay cheap.
                listShapes.addLine(pos0, pos1, ttl.getColor(), ttl.penWidth);
                main.pnlDrawAreaMain.redrawShapeLast();
            }
        }

        public void ttlPos(CLVar varx, CLVar vary, bool flgDraw)
        {
            STPointD pos0 = ttl.pos;
            STPointD pos1 = new STPointD(varx.ToDouble(), vary.ToDouble());

            ttl.pos = pos1;
            if (flgDraw)
            {
                listShapes.addLine(pos0, pos1, ttl.getColor(), ttl.penWidth);
                main.pnlDrawAreaMain.redrawShapeLast();
            }
        }

        public void ttlRotate(CLVar degree, bool clockWise)
        {
            ttl.ttlRotate(degree, clockWise);
        }

        public void ttlAngle(CLVar var)
        {
            ttl.angle.copy(var);
        }

        private double convAngleRad(double dblAngle)
        {
            // Turns a clockwise heading measured from +Y into a standard counter-clockwise angle
            // from +X, in radians. For example, 90 degrees becomes 0 rad and 0 degrees becomes
            // pi/2.
            return (90.0 - dblAngle) * Math.PI / 180.0;
        }


        public void ttlDrawRectangle(bool flgFill, double width, double height)
        {
            listShapes.addRectangle(flgFill, ttl.pos, ttl.getColor(), width, height, ttl.angle.ToDouble(), ttl.penWidth);
            main.pnlDrawAreaMain.redrawShapeLast();
        }

        public void ttlDrawEllipse(bool flgFill, double width, double height)
        {
            listShapes.addEllipse(flgFill, ttl.pos, ttl.getColor(), width, height, ttl.angle.ToDouble(), ttl.penWidth);
            main.pnlDrawAreaMain.redrawShapeLast();
        }


        // ----------- Toio関係

        private void finishRunToio()
        {
            // Toio is finished only when the program has toio blocks and the cube is still
            // connected. The finishing routine runs as a coroutine on this object.
            if (main.getListBlkUserMng().chkExistToioBlock() == false)
            {
                return;
            }
            if (getToioConnectStatus() != ENToioConnectStatus.connected)
            {
                return;
            }
            StartCoroutine(main.toioMain.finishToRun());
        }

        public void moveToio(CLVar varL, CLVar varR)
        {
            main.toioMain.moveToioMotor(varL.ToLong(), varR.ToLong());
        }


        public void makeToioSound(int note)
        {
            main.toioMain.makeToioSound(note, toioSoundLength, toioSoundVolume);
        }

        public void setToioMattPos(CLVar varX, CLVar varY)
        {
            // Block coordinates are virtual mat coordinates and are converted to real mat
            // coordinates before the move. The cube turns before moving and keeps no target angle.
            Point posVirtual = new Point(varX.ToInt(), varY.ToInt());
            Point posReal = main.toioMain.toioMattList.convMattCoordVirtualToReal(posVirtual);
            main.toioMain.moveToioMattTo(posReal.X, posReal.Y, 0, ENToioMattMoveAngleType.none, ENToioMattMoveRotateType.roundBeforeMove);
        }

        public void setToioMattAngle(CLVar var)
        {
            int angleReal = ToioMattList.convMattAngleVirtualToReal(var.ToInt());
            main.toioMain.moveToioMattAngle(angleReal, ENToioMattMoveAngleType.absolute);
        }

        public void setToioMattRotate(CLVar var, bool clockWise)
        {
            // Clockwise is a positive relative angle and counter-clockwise a negative one.
            int angle;
            if (clockWise)
            {
                angle = var.ToInt();
            }
            else
            {
                angle = -var.ToInt();
            }
            main.toioMain.moveToioMattAngle(angle, ENToioMattMoveAngleType.relative);
        }



        public bool chkToioCollision()
        {
            return main.toioMain.getMotionCollisionStatus();
        }

        public ENToioButtonStatus chkToioButton()
        {
            return main.toioMain.getToioButton();
        }

        public bool getToioMattPos(out Point posVirtual)
        {
            // Reads the cube's last reported position and angle from toioMain and converts them to
            // virtual coordinates. Both getters always return true.
            Point posReal = main.toioMain.getToioPosAngle().getPosReal();
            posVirtual = main.toioMain.toioMattList.convMattCoordRealToVirtual(posReal);
            return true;
        }

        public bool getToioMattAngle(out int angleVirtual)
        {
            angleVirtual = ToioMattList.convMattAngleRealToVirtual(main.toioMain.getToioPosAngle().getAngleReal());
            return true;
        }
        public void setToioMattMove(CLVar var)
        {
            ToioMain.CLToioPosAngle posAngle = main.toioMain.getToioPosAngle();
            Point curPosVirtual = posAngle.getPosVirtual();
            int curAngleVirtual = posAngle.getAngleVirtual();


            Point newPosVirtual;
            newPosVirtual = default(Point);
            // Moves forward along the cube's current virtual heading using the same convention as
            // ttlMove, truncating to int. For example, at (0,0) with angle 0 and distance 10, X
            // becomes (int)(about 6e-16) = 0 and Y becomes 10.
            double dblAngle = convAngleRad(curAngleVirtual);
            newPosVirtual.X = (int)(curPosVirtual.X + Math.Cos(dblAngle) * var.ToDouble());
            newPosVirtual.Y = (int)(curPosVirtual.Y + Math.Sin(dblAngle) * var.ToDouble());

            Point newPosReal = main.toioMain.toioMattList.convMattCoordVirtualToReal(newPosVirtual);
            main.toioMain.moveToioMattTo(newPosReal.X, newPosReal.Y, 0, ENToioMattMoveAngleType.same, ENToioMattMoveRotateType.rotatingMove);
        }
        public bool checkToioMattMoveEnd()
        {
            return main.toioMain.checkMoveToioMattToEnd();
        }

        public ENToioConnectStatus getToioConnectStatus()
        {
            return main.toioMain.getToioConnectStatus();
        }


        public  void setToioLight(Color color)
        {
            main.toioMain.lightToio(color);
        }


        // ------------ コンソール

        public void writeConsole(string str)
        {
            main.pnlWriteAreaMain.writeConsole(str);
        }

        public void clearConsole(bool force)
        {
            main.pnlWriteAreaMain.clearConsole();
        }

        // ------------ Sound

        private AudioSource getAudioSrc()
        {
            return GetComponent<AudioSource>();
        }

        private void soundInit()
        {
            // Volume 50 and about one second of sound per note are the defaults for every run.
            soundVolume = 50;
            playingSoundId = -1;
            flgSoundStopFast = false;
            soundDuration = 1; // 1秒程度
        }

        public void soundPlay(int soundId)
        {
            // Note 0, any id of 128 or more, and zero volume all act as a rest and stop the
            // current sound.
            if (soundId == 0 || soundId >= 128 || soundVolume == 0)
            {
                soundStop();
                return;
            }

            AudioSource src = getAudioSrc();
            // The clip and pitch change only when the note changes. Repeating the same note just
            // restarts the fade timer on the clip already playing.
            if (soundId != playingSoundId)
            {
                playingSoundId = soundId;
                // Each note plays the octave's sample at note 9 and shifts its pitch by semitones.
                // For example, id 60 gives octave 5 and note 0, so clip 69 plays at pitch
                // 2^(-9/12), about 0.59.
                int oct = soundId / 12;
                int noteInOctave = soundId % 12;

                AudioClip clip = CommonSub.loadResourceAudio("Audio/octave/" + (oct * 12 + 9).ToString());
                src.pitch = (float)Math.Pow(2.0, (noteInOctave - 9.0) / 12.0);
                src.clip = clip;
            }
            src.mute = false;
            // Volume 0 to 100 is scaled to AudioSource's 0 to 1 range.
            src.volume = soundVolume / (float)CSoundVolume_Max;
            soundStartedTime = Time.realtimeSinceStartup;
            cntSoundStop = 0;
            flgSoundStopFast = false;

            // Play is called only when the source is silent, so a repeated note continues without
            // restarting the clip.
            if (src.isPlaying == false)
            {
                src.Play();
            }
        }

        private const int CSoundVolume_Max = 100;

        private void soundStop()
        {
            AudioSource src = getAudioSrc();
            playingSoundId = -1;
            src.clip = null;
            src.Stop();
            src.mute = false;
        }

        private void soundStopFast()
        {
            flgSoundStopFast = true;
        }

        private void soundUpdate()
        {
            // Fades the note once its duration has passed: ten frames each scale the volume by
            // 0.7, down to about 3% of the start, the tenth mutes it, and the next frame stops and
            // clears it.
            if (playingSoundId == -1)
            {
                return;
            }

            float duration;
            if (flgSoundStopFast)
            {
                // A fast stop shortens the hold to 30% of the duration, which is 0.3 s with the
                // default of 1 s.
                duration = soundDuration * 0.3f;
            }
            else
            {
                duration = soundDuration;
            }

            if (soundStartedTime + duration < Time.realtimeSinceStartup)
            {
                if (cntSoundStop < 10)
                {
                    AudioSource src = getAudioSrc();
                    src.volume *= 0.7f;
                    cntSoundStop++;
                    if (cntSoundStop == 10)
                    {
                        src.mute = true;
                    }
                }
                else
                {
                    soundStop();
                }
            }
        }

        public void soundVolumeSet(int vol)
        {
            // The volume is clamped to 0 to 100. A volume of 0 makes every later note act as a
            // rest.
            vol = CommonSub.limitValue(vol, 0, CSoundVolume_Max);
            soundVolume = vol;
        }

        // ---------- [Run ボタン]や [停止ボタン]の表示。
        public void showRunningStatus(ENRunningStatus status)
        {
            // 停止ボタンの画像の更新
            Sprite sprBtnRun = CommonSub.getResourceImage("btnRun");
            Sprite sprBtnRunPause = CommonSub.getResourceImage("btnRunPause");
            Sprite sprBtnRunStop = CommonSub.getResourceImage("btnRunStop");

            // All three buttons start from their idle images, and only the button matching the
            // status is swapped, so leaving a state always restores the idle images.
            switch (status)
            {
                case ENRunningStatus.running:
                    sprBtnRun = CommonSub.getResourceImage("btnRunning");
                    break;
                case ENRunningStatus.pause:
                    sprBtnRunPause = CommonSub.getResourceImage("btnRunPaused");
                    break;
                case ENRunningStatus.none:
                    // 特に状態変化はなし！
                    break;
            }

            btnRun.GetComponent<Image>().sprite = sprBtnRun;
            btnRunPause.GetComponent<Image>().sprite = sprBtnRunPause;
            btnRunStop.GetComponent<Image>().sprite = sprBtnRunStop;
        }


        // ---- イベントハンドラ

        public void eventBtnRun_Click()
        {
            // Clicking Run while running does nothing. The display is cleared only for a fresh
            // run, so a resumed pause keeps its screen.
            if (getRunningStatus() == ENRunningStatus.running)
            {
                return;
            }
            if (getRunningStatus() != ENRunningStatus.pause)
            {
                main.clearDisp(false, false, false, false, false);
            }

            // When a fresh run starts from a non-main manager, the user is asked first. A yes
            // answer switches to editing the main manager, so the run starts from main.
            if (main.getCurBlkUserMng().getMngType() != ENBlkUserMngType.main && getRunningStatus() != ENRunningStatus.pause)
            {
                CommonBlk.subMessageYNC("R3001_RunBlkUserMain", eventBtnRun_ClickCallback);
                return;
            }
            eventBtnRun_ClickCallback(ENDialogResult.no); // noの場合は なんにもしないように！
        }

        private void eventBtnRun_ClickCallback(ENDialogResult dialogResult)
        {
            if (dialogResult == ENDialogResult.yes)
            {
                main.getListBlkUserMng().getMngMain().editStart();
            }

            // The button is disabled only while run executes synchronously, which with Unity
            // coroutines lasts until runResumeSub first yields.
            CommonUnity.setCompEnable(btnRun, false);
            this.run(ENRunningMode.normal);
            CommonUnity.setCompEnable(btnRun, true);
        }

        public void eventBtnRunPause_Click()
        {
            this.runRequestPause();
        }

        public void eventBtnRunStop_Click()
        {
            this.runRequestStop();
        }

        public void eventBtnRunStepin_Click()
        {
            this.run(ENRunningMode.stepin);
        }
        public void eventBtnRunStepover_Click()
        {
            this.run(ENRunningMode.stepover);
        }

        public void eventTglRunSpeedFastest_ValueChanged(bool check)
        {
            this.setRunSpeedFastest(tglRunSpeedFastest.isOn);

        }
        public void sldRunSpeed_ValueChanged(float value)
        {
            // value=6以下は、そのまま runWait に
            // value=7以上は、value * (value - 6) に
            float sliderValue = sldRunSpeed.value;

            // Slider values up to 6 are used as is, and larger ones grow quadratically. For
            // example, 7 gives 7, 8 gives 16 and 10 gives 40, so both branches give 6 at a value
            // of 6.
            if (sliderValue > 6)
            {
                Settings.runWait = sliderValue * (sliderValue - 6);
            }
            else
            {
                Settings.runWait = sliderValue;
            }
        }


        // ------------------- レジスタ配列
        private class CLRegArray
        {
            /// <summary>
            /// Fixed-size register file of CNumRegMax entries. Each entry has a value and a flag
            /// that marks it as a return register, which keeps its value when a call returns.
            /// </summary>
            private CLVar[] vars;
            private bool[] flgReturns;

            public CLRegArray()
            {
                vars = new CLVar[count];
                flgReturns = new bool[count];
                for (int i = 0; i < count; i++)
                {
                    vars[i] = new CLVar();
                    flgReturns[i] = false;
                }
            }

            public void clearAll()
            {
                for (int i = 0; i < count; i++)
                {
                    vars[i].clearVar();
                    flgReturns[i] = false;
                }
            }

            public void copy(CLRegArray from)
            {
                for (int i = 0; i < count; i++)
                {
                    vars[i].copy(from.vars[i]);
                    flgReturns[i] = from.flgReturns[i];
                }
            }

            // 戻り値指定のレジスタは、値を戻さない
            public void popCopy(CLRegArray from)
            {
                // A register flagged as a return register in the current array keeps the value the
                // callee left there. All flags are then taken back from the snapshot. For example,
                // if the callee flags register 3 and sets it to 42, the caller sees 42 in register
                // 3 and the flag reverts to its saved state.
                for (int i = 0; i < count; i++)
                {
                    if (flgReturns[i] == false)
                    {
                        vars[i].copy(from.vars[i]);
                    }
                    flgReturns[i] = from.flgReturns[i];
                }
            }

            public void setFlgReturn(int ix, bool flg)
            {
                flgReturns[ix] = flg;
            }

            public int count
            {
                // The size is read from settings on each access, so it must match the value in use
                // when the arrays were allocated.
                get { return Settings.CNumRegMax; }
            }

            public CLVar this[int i]
            {
                get { return vars[i]; }
                set { vars[i] = value; }
            }
        }

        // ------------------- タートル
        public class CLTTL
        {
            /// <summary>
            /// Turtle state: the position in drawing coordinates, the heading in degrees clockwise
            /// from +Y (see convAngleRad), the pen color and the pen width.
            /// </summary>
            public STPointD pos;
            public CLVar angle;
            private Color color;
            public double penWidth;

            public CLTTL()
            {
                ttlInit();
            }

            public void ttlInit()
            {
                // Resets to the origin, heading 0, black and width 1.
                pos = default(STPointD);
                angle = new CLVar(0L);
                color = Color.black;
                penWidth = 1.0;
            }

            public void ttlRotate(CLVar degree, bool clockWise)
            {
                if (clockWise)
                {
                    angle = CLVar.calcAddition(angle, degree);
                }
                else
                {
                    angle = CLVar.calcSubtract(angle, degree);
                }

                // 360以上は 0～359に
                if (angle.compare(new CLVar(360L)) == ENVarCompare.large ||
                    angle.compare(new CLVar(360L)) == ENVarCompare.equal)
                {
                    angle = CLVar.calcModulo(angle, new CLVar(360L));
                }

                // マイナスは 0～359に
                if (angle.compare(new CLVar(0L)) == ENVarCompare.small)
                {
                    // A heading below -360 is first reduced by modulo, then the loop adds 360
                    // until it is not negative. For example, -30 becomes 330 after one pass.
                    if (angle.compare(new CLVar(-360L)) == ENVarCompare.small)
                    {
                        angle = CLVar.calcModulo(angle, new CLVar(360L));
                    }
                    while (angle.compare(new CLVar(0L)) == ENVarCompare.small)
                    {
                        angle = CLVar.calcAddition(angle, new CLVar(360L));
                    }
                }
            }

            public Color getColor()
            {
                return color;
            }

            public void setColor(Color col)
            {
                color = col;
            }
        }
    }
}
