/*
 * Shows a message and a string in an editable input field, with the program's local name as the
 * title, so the user can copy the string by hand. dlgShow stores the two strings in fields right
 * after the dialog is created. Start, which runs later, copies them into the text and input
 * controls. OK simply closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock {
    public class DlgWebGLClipboard : DlgCommon {

        #region 変数
        string msg;
        string str;

        Text txtTitle;
        Text txtMsg;
        InputField inpText;

        #endregion
        #region ダイアログ共通
        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public static GameObject dlgShow(string msg, string str) {
            GameObject go = DlgCommon.createDlg("DlgWebGLClipboard");
            DlgWebGLClipboard dlg = go.GetComponent<DlgWebGLClipboard>();
            // Only the fields are set here; the UI is filled in Start, after the controls have
            // been found in Awake.
            dlg.str = str;
            dlg.msg = msg;
            return go;
        }
        protected override void Awake() {
            base.Awake();

            txtTitle = CommonUnity.getGODecendant(gameObject, "txtTitle").GetComponent<Text>();
            txtMsg = CommonUnity.getGODecendant(gameObject, "txtMsg").GetComponent<Text>();
            inpText = CommonUnity.getCompDecendant<InputField>(gameObject, "inpText");
            noResizeByOrientation = true;
        }

        protected override void Start() {
            base.Start();

            txtMsg.text = msg;
            txtTitle.text=CommonSub.getProgramLocalName();

            // The string goes into an input field rather than a label so that it can be selected
            // and copied.
            inpText.text = str;

        }

        protected override void Update() {
            base.Update();
        }

        protected override void btnOK_Click() {
            closeDlg();
        }

        #endregion
    }
}
