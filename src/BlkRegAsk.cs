/*
 * Asks the user for a value and stores it in a register. The state in statusBlkRegAsk spreads one
 * question over several runLogic calls. The first call opens DlgInput and returns the block
 * itself, and while asking it keeps returning itself. callback_Input then sets the state to ok or
 * cancel. On ok the text goes through CLVar.getVarFromStr into the register and execution moves
 * on; on cancel runLogic returns null. Both paths reset the state to none.
 */
using ObdeMex;
using static ObdeMex.CommonSub;

namespace ProgrammingBlock
{
    /// <summary>
    /// レジスタ入力ブロック
    /// </summary>
    public class BlkRegAsk : BlkBase
    {
        private enum ENBlkRegAskStatus { none, asking, ok, cancel }

        private ENBlkRegAskStatus statusBlkRegAsk = ENBlkRegAskStatus.none;
        string inputStr = "";
        /// <summary>
        /// Captured when the dialog opens, so the answer goes to that register even if the block's
        /// setting changes while the dialog is shown.
        /// </summary>
        int regTarget = -1;

        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconRegAsk");
        }

        protected override void Start()
        {
            base.Start();
        }

        void Update()
        {
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(true, false, false, false, false);
        }

        public override bool isWaitToFinishBlk()
        {
            return true;
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            switch (statusBlkRegAsk)
            {
                case ENBlkRegAskStatus.none:
                    regTarget = getTgt1Reg();
                    inputStr = "";
                    statusBlkRegAsk = ENBlkRegAskStatus.asking;
                    DlgInput.dlgShow_CallbackByCanel(CommonSub.getResourceString("Str_BlkRegAsk_Msg", convRegIntToStr(regTarget)), inputStr, true, callback_Input, null);
                    return this;

                case ENBlkRegAskStatus.ok:
                    runMain.setReg(regTarget, CLVar.getVarFromStr(inputStr));
                    statusBlkRegAsk = ENBlkRegAskStatus.none;
                    return ctrl.getRunNext();

                case ENBlkRegAskStatus.cancel:
                    statusBlkRegAsk = ENBlkRegAskStatus.none;
                    return null;

                case ENBlkRegAskStatus.asking:
                    return this;
            }
            return this;
        }

        private void callback_Input(string str)
        {
            // An empty answer counts as a cancel, so a blank entry never writes a value.
            if (string.IsNullOrEmpty(str))
            {
                statusBlkRegAsk = ENBlkRegAskStatus.cancel;
            }
            else
            {
                statusBlkRegAsk = ENBlkRegAskStatus.ok;
                inputStr = str; // 結果をインスタンス変数に格納
            }
        }
    }
}
