/*
 * Runs the help menu panel in Unity. In Awake it pairs each named child button with an action,
 * finds the button among the descendants, and attaches a pointer-click trigger that routes back
 * through a lookup in that table. Start closes the menu, and openMenu opens, closes or toggles it,
 * sliding it into view or hiding it past the right edge. Each action closes the menu after it
 * runs, and opening also hides buttons that WebGL builds cannot use. The URL-load action checks
 * the input scheme, then loads through the main canvas's save-if-needed step.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;
namespace ProgrammingBlock {

    //-------------------------------------------------------------------------
    /// <summary>
    /// ヘルプメニュー画像
    /// </summary>
    public class MenuHelp : MonoBehaviour {
        //---------------------------------------------------------------------
        private bool flgOpenState = true;       //< メニュー開きっぱなし
        /// <summary>
        /// Main canvas, fetched in Awake; used for screen width, the help panel and loading.
        /// </summary>
        CanvMain main;                          //< メイン画面

        //---------------------------------------------------------------------
        /// <summary>
        /// ボタン名とイベント
        /// </summary>
        private struct STBtnDef {
            /// <summary>
            /// Child object name that Awake searches for among the menu's descendants.
            /// </summary>
            public string name;
            /// <summary>
            /// Handler run when the matching button is clicked.
            /// </summary>
            public System.Action action;
            /// <summary>
            /// Filled in by Awake; getBtnByName returns null for names not in the table.
            /// </summary>
            public Button btn;
            public STBtnDef( string name, System.Action action) {
                this.name = name;
                this.action = action;
                this.btn = null;
            }
        }
        /// <summary>
        /// Table filled in Awake; the click routing and getBtnByName both depend on it being set
        /// before any events arrive.
        /// </summary>
        private STBtnDef[] btnDefs;

        //---------------------------------------------------------------------
        private void Awake() {
            // メニューボタンイベント設定
            this.btnDefs = new STBtnDef[]{
                new STBtnDef( "btnMnuHelpMode",     this.eventBtnMnuHelpMode_Click),
                new STBtnDef( "btnMnuHelpVideo", this.eventBtnMnuHelpVideo_Click),
                new STBtnDef( "btnMnuHelpUrl",      this.eventBtnMnuHelpUrl_Click),
                new STBtnDef( "btnMnuHelpAbout",    this.eventBtnMnuHelpAbout_Click),
                new STBtnDef( "btnMnuHelpLoadUrl",      this.eventBtnMnuHelpLoadUrl_Click),
            };
            // Looked up before any button is used, because the button handlers and openMenu read
            // main.
            this.main = CanvMain.getCanvMain();

            // ボタンを検索してボタンイベントを登録
            for( int i = 0; i < this.btnDefs.Length; i++) {
                // Index assignment writes into the array element; copying the struct into a local
                // would lose the button.
                this.btnDefs[i].btn = CommonUnity.getCompDecendant<Button>( this.gameObject, this.btnDefs[i].name);
                // The lambda captures btn so the shared click handler knows which button fired.
                this.setEvent( this.btnDefs[i].btn);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 初期状態として、とりあえず閉じておく
        /// </summary>
        private void Start() {
            // Runs after Awake, so main and the buttons are ready before the menu is hidden.
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // Update is called once per frame
        void Update() {
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニューボタンにイベント捕捉用トリガーを追加
        /// </summary>
        /// <param name="btn">ボタン</param>
        private void setEvent( Button btn) {
            // Uses an event trigger for PointerClick rather than the button's onClick; every
            // button goes through eventBtn_Click.
            CommonUnity.addEventTrigger( btn.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (data) => { this.eventBtn_Click( btn, data);});
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニュー開閉
        /// </summary>
        /// <param name="oft">メニューの開閉指定</param>
        public void openMenu( ENOnOffToggle oft) {
            // The new open state comes from CommonSub.convOnOffToggle, given the request and the
            // current flag.
            this.flgOpenState = CommonSub.convOnOffToggle( oft, this.flgOpenState);
            // Half the main canvas width as a local X; this opens the menu on the right side.
            float xPosCenter = this.main.rtfMain.rect.width / 2;   // 右端で隠すなら、中央にもってくると右外に消える
            float widthMenu = this.GetComponent<RectTransform>().rect.width;       // メニュー幅
            // Opening moves the menu to that X and refreshes its buttons; closing slides it out
            // past the right edge.
            if( this.flgOpenState) {
                // 開ける
                CommonUnity.setTFLocalPosX( this.transform, xPosCenter);
                this.setMenuState();
            } else {
                // 閉じる
                CommonBlk.hideCompOutside( this.GetComponent<RectTransform>(), ENHideRTFDirection.right);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニューの状態（選択可否）設定
        /// </summary>
        private void setMenuState() {
            // On WebGL the URL-load and video buttons are deactivated; on other platforms they are
            // left as they are.
            if( CommonUnity.isPlatformWebGL()) {
                // WebGLでは使えないボタン
                CommonUnity.setCompActive( this.getBtnByName( "btnMnuHelpLoadUrl"), false);
                CommonUnity.setCompActive( this.getBtnByName( "btnMnuHelpVideo"), false);
            }

            // Brings the menu in front of sibling UI so it is not covered when opened.
            CommonUnity.setCompToFront( this);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ボタン名称からボタン検索
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private Button getBtnByName( string name) {
            // Linear search by name over the small button table.
            foreach( var btnDef in this.btnDefs) {
                if( btnDef.name == name) {
                    return btnDef.btn;
                }
            }
            return null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定のゲームオブジェクトがこのメニュー項目かどうか
        /// </summary>
        /// <param name="go">ゲームオブジェクト</param>
        public bool checkExistGO( GameObject go) {
            // Null is reported as not part of the menu.
            if( go == null) {
                return false;
            }
            if( go == this.gameObject) {
                return true;
            }
            // Any object under a MenuHelp counts, so clicks on child buttons are treated as inside
            // the menu.
            if( go.GetComponentInParent<MenuHelp>() != null) {
                return true;
            }
            return false;
        }

        //---------------------------------------------------------------------
        // メニューボタンクリック
        private void eventBtn_Click( Button btn, UnityEngine.EventSystems.BaseEventData data) {
            // Runs the action of each entry whose button matches; buttons are distinct, so
            // normally one action runs.
            foreach( var btnDef in this.btnDefs) {
                if( btnDef.btn == btn) {
                    btnDef.action();
                }
            }
        }

        //---------------------------------------------------------------------
        // ヘルプモード開始
        private void eventBtnMnuHelpMode_Click() {
            // Turns on help mode in the help panel, passing null as the second argument, then
            // closes the menu.
            this.main.pnlShowHelp.setShowHelpMode( true, null);
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // URLを指定して読込
        private void eventBtnMnuHelpLoadUrl_Click() {
            // Asks for a URL with an input dialog; callback_LoadUrlCheck checks the input and
            // callback_LoadUrl loads it.
            DlgInput.dlgShow( CommonSub.getResourceString( "MenuHelp_btnMnuHelpLoadUrlMsg"), "", false,
                this.callback_LoadUrl,
                this.callback_LoadUrlCheck
                );
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // ビデオ再生
        private void eventBtnMnuHelpVideo_Click() {
            DlgVideo.dlgShow();
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // URLを指定して読込コールバック
        private void callback_LoadUrl(string url) {
            // Goes through saveIf so the current program can be saved before the load replaces it.
            this.main.saveIf( () => {
                this.main.loadFrom( url, ENRDWRDevice.devUrl);
            });
        }
        //---------------------------------------------------------------------
        // URLを指定して読込コールバック（入力チェック
        private bool callback_LoadUrlCheck( string url) {
            if( url.StartsWith( "http://") || url.StartsWith( "https://")) {
                return true;
            }
            CommonBlk.subMessage( "T1006_LoadUrlInvalid");
            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// プログラムのベースサイトを開く
        /// </summary>
        private void eventBtnMnuHelpUrl_Click() {
            // The page address is built by joining two resource strings: the base URL and the help
            // path.
            Application.OpenURL( CommonSub.getResourceString( "Str_ProgramBaseURL") + CommonSub.getResourceString( "Str_ProgramURLHelp"));
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// プログラムの説明
        /// </summary>
        private void eventBtnMnuHelpAbout_Click() {
            DlgAbout.dlgShow();
            this.openMenu( ENOnOffToggle.off);
        }
    }
}
