/*
 * A modeless dialog that stays open while a toio connection is in progress. After one second of
 * real time it polls the connection status every frame. When connected, it runs the optional
 * callback and closes; on timeout or disconnect, it shows a cannot-connect message and closes. Any
 * other status keeps it waiting, and Cancel asks the toio code to stop connecting before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock {
    /// <summary>
    /// toio接続処理のモードレスダイアログ
    /// </summary>
    public class DlgToioConnect : DlgCommon {
        #region 変数
        Text txtMsg;

        Action callBack;
        /// <summary>
        /// Uses real time, so the initial wait is not affected by Time.timeScale.
        /// </summary>
        float timeStart;
        #endregion
        #region ダイアログ共通
        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public static GameObject dlgShow(string msg, Action callBack = null) {
            GameObject go = DlgCommon.createDlg("DlgToioConnect");
            DlgToioConnect dlg = go.GetComponent<DlgToioConnect>();
            // txtMsg is looked up in Awake, so this assignment depends on Awake having run by the
            // time createDlg returns.
            dlg.txtMsg.text = msg;

            dlg.callBack = callBack;
            return go;
        }
        protected override void Awake() {
            base.Awake();
            txtMsg = CommonUnity.getCompDecendant<Text>(gameObject, "txtMsg");
        }
        protected override void Start() {
            base.Start();
            timeStart = Time.realtimeSinceStartup;
        }
        protected override void Update() {
            base.Update();
            // The status is not checked during the first second after Start.
            if (Time.realtimeSinceStartup - timeStart < 1) 
                return;

            ENToioConnectStatus stat =main.toioMain.getToioConnectStatus();
            switch (stat) {
                case ENToioConnectStatus.connected:
                    callBack?.Invoke();
                    closeDlg();
                    break;
                case ENToioConnectStatus.timeout:
                case ENToioConnectStatus.disconnected:
                    CommonBlk.subMessage("R1011_ToioCantConnect");
                    closeDlg();
                    break;
            }
        }
        protected override void btnCancel_Click() {
            main.toioMain.cancelToioConnect();

            base.btnCancel_Click();
        }
        /// <summary>
        /// Empty override; OK has no effect in this dialog, which leaves closing to the status
        /// checks and Cancel.
        /// </summary>
        protected override void btnOK_Click() {
        }
        #endregion
    }
}
