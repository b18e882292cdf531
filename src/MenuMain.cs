/*
 * Drives the scrollable main menu in Unity: file, block edit, option, toio and exit commands. In
 * Awake it builds a name-to-action table, binds each named child button to a shared click router,
 * and adds drag and wheel triggers so the menu scrolls even when the pointer is over a button.
 * Opening the menu refreshes which commands are enabled from the run status, the current block
 * selection and the copy buffer. Closing hides it past the left edge. A drag flag set in BeginDrag
 * and cleared in EndDrag keeps a drag from also firing a button's action. Most actions close the
 * menu when they finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using ObdeMex;
using System.IO;

namespace ProgrammingBlock {

    //-------------------------------------------------------------------------
    /// <summary>
    /// メインメニュー画像
    /// </summary>
    public class MenuMain : MonoBehaviour {
        //---------------------------------------------------------------------
        private bool flgOpenState = true;                   //< メニュー開きっぱなし
        /// <summary>
        /// Main canvas; supplies run status, current panel, copy buffer, settings writer and file
        /// commands.
        /// </summary>
        CanvMain main;                                      //< メイン画面と関連
        /// <summary>
        /// Scrollable content; its height minus the viewport height is the scroll range used by the
        /// drag and wheel handlers.
        /// </summary>
        private GameObject goContent;                       //< メニューバー全体のコンテンツ
        /// <summary>
        /// Visible area of the scroll view.
        /// </summary>
        private GameObject goViewport;                      //< 見えている領域。Viewportの中にContent
        /// <summary>
        /// ScrollRect on this object; the handlers set its verticalNormalizedPosition directly.
        /// </summary>
        ScrollRect scrollRect;                              //< メニューのスクロール
        //---------------------------------------------------------------------
        /// <summary>
        /// ボタン名とイベント
        /// </summary>
        private struct STBtnDef {
            public string name;
            public System.Action action;
            public Button btn;
            public STBtnDef( string name, System.Action action) {
                this.name = name;
                this.action = action;
                this.btn = null;
            }
        }
        /// <summary>
        /// Filled in Awake; click routing and getBtnByName rely on it.
        /// </summary>
        private STBtnDef[] btnDefs;

        //---------------------------------------------------------------------
        private void Awake() {
            // メニューボタンイベント設定
            this.btnDefs = new STBtnDef[]{
                new STBtnDef( "btnMnuNew",      this.eventBtnMnuNew_Click),     //< 新規
                new STBtnDef( "btnMnuOpen",     this.eventBtnMnuOpen_Click),    //< 開く
                new STBtnDef( "btnMnuSave",     this.eventBtnMnuSave_Click),    //< 保存
                new STBtnDef( "btnMnuSaveAs",   this.eventBtnMnuSaveAs_Click),  //< 名前を付けて保存
                new STBtnDef( "btnMnuClose",    this.eventBtnMnuClose_Click),   //< 閉じる
                new STBtnDef( "btnMnuBlkCopy",  this.eventBtnMnuBlkCopy_Click), //< ブロックのコピー
                new STBtnDef( "btnMnuBlkPaste", this.eventBtnMnuBlkPaste_Click),//< ブロックの貼付け
                new STBtnDef( "btnMnuBlkDelete",this.eventBtnMnuBlkDelete_Click),//< ブロックの削除
                new STBtnDef( "btnMnuOption",   this.eventBtnMnuOption_Click),  //< オプション設定
                new STBtnDef( "btnMnuToioOption",   this.eventBtnMnuToioOption_Click),  //< toioオプション設定
                new STBtnDef( "btnMnuExit",     this.eventBtnMnuExit_Click),    //< 終了
                new STBtnDef( "btnMnuDebug",    this.eventBtnMnuDebug_Click),   //< デバッグ
            };
            // main is needed by openMenu and setMenuState, which Start and the events call later.
            this.main = CanvMain.getCanvMain();

            // Content and Viewport are found by child name; getMenuScrollHeight reads both.
            this.goContent = CommonUnity.getGODecendant( this.gameObject, "Content");
            this.goViewport = CommonUnity.getGODecendant( this.gameObject, "Viewport");
            this.scrollRect = this.GetComponent<ScrollRect>();

            // ボタンを検索してボタンイベントを登録
            for( int i = 0; i < this.btnDefs.Length; i++) {
                // Writes the found button back into the array slot; a copied struct would not keep
                // it.
                this.btnDefs[i].btn = CommonUnity.getCompDecendant<Button>( this.gameObject, this.btnDefs[i].name);
                this.setEvent( this.btnDefs[i].btn);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 初期状態として、とりあえず閉じておく
        /// </summary>
        private void Start() {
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
            // Every button gets click, drag and wheel triggers; the drag and wheel ones forward to
            // the menu's own scrolling.
            CommonUnity.addEventTrigger( btn.gameObject, EventTriggerType.PointerClick, (data) => { this.eventBtn_Click( btn, data);});
            CommonUnity.addEventTrigger( btn.gameObject, EventTriggerType.BeginDrag, this.eventBtn_BeginDrag);
            CommonUnity.addEventTrigger( btn.gameObject, EventTriggerType.Drag, this.eventBtn_Drag);
            CommonUnity.addEventTrigger( btn.gameObject, EventTriggerType.EndDrag, this.eventBtn_EndDrag);
            CommonUnity.addEventTrigger( btn.gameObject, EventTriggerType.Scroll, this.eventBtn_Scroll);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ユーザレベルの変更
        /// </summary>
        public void changeUserLevel() {
            // Only the option button's label changes with the user level.
            Text textBtnOption = CommonUnity.getButtonText( this.getBtnByName( "btnMnuOption"));
            // Only the novice and advanced levels set a label; any other value leaves the text
            // unchanged.
            switch ( Settings.userLevel) {
            case Settings.CUserLevel_Novice:
                textBtnOption.text = CommonSub.getResourceString( "MenuMain_BtnMnuOptionNovice");
                break;
            case Settings.CUserLevel_Advanced:
                textBtnOption.text = CommonSub.getResourceString( "MenuMain_BtnMnuOption");
                break;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ユーザレベルを上級者向けにする
        /// </summary>
        private void changeUserLevelAdvanced() {
            // Shows a confirmation message; the level only changes when its callback runs.
            CommonBlk.subMessageOC( "S1001_ChangeUserLevelAdvanced", this.changeUserLavelAdvancedCallback);
        }
        private void changeUserLavelAdvancedCallback() {
            // Saves the advanced level to the settings store, then lets the main canvas update its
            // display for the new level.
            Settings.userLevel = Settings.CUserLevel_Advanced;
            main.regMain.writeSettings();
            main.changeUserLevel();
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
            // Negative half-width places the menu on the left; it mirrors the help menu, which
            // opens on the right.
            float xPosCenter = -this.main.rtfMain.rect.width / 2;   // 左端で隠すなら、中央にもってくると左外に消える
            float widthMenu = this.GetComponent<RectTransform>().rect.width;       // メニュー幅
            // Opening moves the menu into view and recomputes the button states; closing hides it
            // past the left edge.
            if( this.flgOpenState) {
                // 開ける
                CommonUnity.setTFLocalPosX( this.transform, xPosCenter);
                this.setMenuState();
            } else {
                // 閉じる
                CommonBlk.hideCompOutside( this, ENHideRTFDirection.left);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニューの状態（選択可否）設定
        /// </summary>
        private void setMenuState() {
            // Brought to the front first so the menu is not covered by other UI.
            CommonUnity.setCompToFront( this);

            // While a program runs, New and Open are disabled; the handlers for New and Close also
            // check the status again themselves.
            bool flgRunning = main.runMain.getRunningStatus() == ENRunningStatus.running;
            CommonUnity.setCompEnable( this.getBtnByName( "btnMnuNew"), !flgRunning);
            CommonUnity.setCompEnable( this.getBtnByName( "btnMnuOpen"), !flgRunning);

            // マウス選択ブロックあるか
            bool hasSelectedBlk = main.getCurPanelBlks().getBlkSelectedCount() != 0;
            CommonUnity.setCompEnable( this.getBtnByName( "btnMnuBlkCopy"), hasSelectedBlk);
            CommonUnity.setCompEnable( this.getBtnByName( "btnMnuBlkDelete"), hasSelectedBlk);

            // ブロックコピーバッファあるか
            bool hasCopyData = main.blksCopyPaste.chkCopyExist();
            CommonUnity.setCompEnable( this.getBtnByName( "btnMnuBlkPaste"), hasCopyData);

            // WebGL builds hide the Exit button.
            if( CommonUnity.isPlatformWebGL()) {
                // Exitボタンは無し
                CommonUnity.setCompActive( this.getBtnByName( "btnMnuExit"), false);
            }
            // ユーザレベル表示
            this.changeUserLevel();

            // toio設定ボタン
            CommonUnity.setCompActive( this.getBtnByName( "btnMnuToioOption"), Settings.flgUseToioBlocks);

            // The debug button is always hidden; it is found by name here, not through the table.
            CommonUnity.setCompActive( CommonUnity.getCompDecendant<Button>( this.gameObject, "btnMnuDebug"), false);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ボタン名称からボタン検索
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private Button getBtnByName( string name) {
            // Linear search by name; returns null for names not in the table.
            foreach( var btnDef in this.btnDefs) {
                if( btnDef.name == name) {
                    return btnDef.btn;
                }
            }
            return null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックの削除
        /// </summary>
        public void deleteBlks() {
            // With nothing selected it returns without asking.
            if( this.main.getCurPanelBlks().getBlkSelectedCount() == 0) {
                return;
            }
            // 削除するならポップアップ表示
            CommonBlk.subMessageOC( "E3009_DeleteBlkQuery", this.deleteBlksCallback);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// ポップアップのイベント
        /// </summary>
        private void deleteBlksCallback() {
            // Deletes through the panel's delete-key path; a false result only produces a beep.
            if( !this.main.getCurPanelBlks().delByDelKey( false)) {
                CommonBlk.soundCommonBeep();
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニューボタンクリック
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="data"></param>
        private void eventBtn_Click( Button btn, BaseEventData data) {
            // A click that arrives while the drag flag is still set is ignored, so ending a drag
            // over a button does not run its action.
            if( this.flgBtnDragStart) {
                // ドラッグ操作中はオフにしておく
                return;
            }
            // メニューイベント
            foreach( var btnDef in this.btnDefs) {
                if( btnDef.btn == btn) {
                    btnDef.action();
                }
            }
        }

        //---------------------------------------------------------------------
        // 新規
        private void eventBtnMnuNew_Click() {
            // Refused while running; the message includes the button's own label text.
            if( this.main.runMain.getRunningStatus() == ENRunningStatus.running) {
                CommonBlk.subMessage( CommonBlk.convMsgIDToString( "T2002_MenuWhileRunning", CommonUnity.getButtonText( this.getBtnByName( "btnMnuNew")).text));
                return;
            }
            // Clears everything through the main canvas, passing true; Close does the same after
            // the same running check.
            this.main.clearAll( true);
            this.openMenu( ENOnOffToggle.off);
        }

        // 開く
        private void eventBtnMnuOpen_Click() {
            this.main.open();
            this.openMenu( ENOnOffToggle.off);
        }

        // 保存
        private void eventBtnMnuSave_Click() {
            // Saves with a yes result and no callback, then closes the menu.
            this.main.save( ENDialogResult.yes, null);
            this.openMenu( ENOnOffToggle.off);
        }

        // 名前を付けて保存
        private void eventBtnMnuSaveAs_Click() {
            this.main.saveas( null);
            this.openMenu( ENOnOffToggle.off);
        }

        // 閉じる
        private void eventBtnMnuClose_Click() {
            if( this.main.runMain.getRunningStatus() == ENRunningStatus.running) {
                CommonBlk.subMessage( CommonBlk.convMsgIDToString( "T2002_MenuWhileRunning", CommonUnity.getButtonText( this.getBtnByName( "btnMnuClose")).text));
                return;
            }
            this.main.clearAll( true);
            this.openMenu( ENOnOffToggle.off);
        }

        // 終了
        private void eventBtnMnuExit_Click() {
            this.main.exitProgramSaveIf();
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // ブロックのコピー
        private void eventBtnMnuBlkCopy_Click() {
            // Copies the current panel's selected blocks into the shared copy buffer; a false
            // result beeps.
            if( !this.main.blksCopyPaste.copyBlksFrom( this.main.getCurPanelBlks().getBlkSelected())) {
                CommonBlk.soundCommonBeep();
            }
            this.openMenu( ENOnOffToggle.off);
        }

        // ブロックの貼付け
        private void eventBtnMnuBlkPaste_Click() {
            // The panel pastes from the shared buffer; a false result beeps.
            if( !this.main.getCurPanelBlks().pasteBlks()) {
                CommonBlk.soundCommonBeep();
            }
            this.openMenu( ENOnOffToggle.off);
        }

        // ブロックの削除
        private void eventBtnMnuBlkDelete_Click() {
            this.deleteBlks();
            this.openMenu( ENOnOffToggle.off);
        }
        //---------------------------------------------------------------------
        // オプション設定
        private void eventBtnMnuOption_Click() {
            // Clears the main display before any dialog opens; all five options are passed as
            // false.
            this.main.clearDisp( false, false, false, false, false);
            // Advanced users go straight to the options dialog; novices are first asked to switch
            // to advanced, and the dialog does not open on that path.
            if( Settings.userLevel == Settings.CUserLevel_Advanced) {
                // ユーザレベル2（上級者）ダイヤログは直接呼出
                DlgOption.dlgShow();
            } else {
                this.changeUserLevelAdvanced();
            }
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// toioオプション設定
        /// </summary>
        private void eventBtnMnuToioOption_Click() {
            DlgToio.dlgShow();
            this.openMenu( ENOnOffToggle.off);
        }

        //---------------------------------------------------------------------
        // デバッグ
        private void eventBtnMnuDebug_Click() {
        }

        //---------------------------------------------------------------------
        //#### デバッグ用
        /// <summary>
        /// リソースのビデオを再生（テスト用 リリース版には不要）
        /// </summary>
        private void debugPlayVideo() {
            // Test helper: plays a video clip loaded from Resources on a player found under the
            // main canvas.
            VideoPlayer vp = CommonUnity.getCompDecendant<VideoPlayer>( this.main.gameObject, "rimVideoPlay");
            vp.clip = Resources.Load<VideoClip>("Video/Triangle");
            vp.Play();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックを画像として切り出し（リリース版には不要）
        /// </summary>
        private void debugCaptureBlks() {
            // Test helper that saves each palette block as a PNG named after its class in the
            // default data path.
            foreach( BlkBase blk in this.main.panelPalet.getListBlocksPalet()) {
                var p = new Vector3[4];
                blk.GetComponent<RectTransform>().GetWorldCorners( p);
                // Unity gives the world corners in the order bottom-left, top-left, top-right,
                // bottom-right, so width is p[3]-p[0] in x and height is p[1]-p[0] in y.
                Rect blkArea = new Rect( p[0].x, p[0].y, p[3].x - p[0].x, p[1].y - p[0].y);
                Texture2D tx = new Texture2D( (int)blkArea.width, (int)blkArea.height);
                // Reads screen pixels in that rectangle into the texture; Apply commits them
                // before PNG encoding.
                tx.ReadPixels( blkArea, 0, 0);
                tx.Apply();
                var png = tx.EncodeToPNG();
                File.WriteAllBytes( CommonUnity.getDefaultDataPath() + "/" + blk.getClassName() + ".png", png);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ボタンドラッグ開始時の、メニューコンテンツの垂直位置
        /// </summary>
        float dragStartVerticalPosY;
        //---------------------------------------------------------------------
        /// <summary>
        /// ボタンドラッグ開始時のマウス位置
        /// </summary>
        Vector2 posBtnDragStart;
        //---------------------------------------------------------------------
        /// <summary>
        /// ボタンドラッグ開始フラグ
        /// </summary>
        bool flgBtnDragStart = false;
        //---------------------------------------------------------------------
        /// <summary>
        /// メニューバーのボタンドラッグ開始
        /// </summary>
        /// <param name="data">この物体の情報</param>
        private void eventBtn_BeginDrag( BaseEventData data) {
            // When content fits in the viewport the range is zero or less, so no drag starts and
            // clicks work normally.
            if( this.getMenuScrollHeight() <= 0) {
                // スクロールしない
                return;
            }
            this.flgBtnDragStart = true;
            // Pointer position converted with CommonBlk.convWorldPosToMCPosFLB; the drag handler
            // converts the same way before comparing.
            this.posBtnDragStart = CommonBlk.convWorldPosToMCPosFLB( ((PointerEventData)data).position);
            // Normalized scroll position at drag start; 1 is the top and 0 the bottom.
            this.dragStartVerticalPosY = this.scrollRect.verticalNormalizedPosition;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// メニューバーのボタンドラッグ中
        /// </summary>
        /// <param name="data">この物体の情報</param>
        private void eventBtn_Drag( BaseEventData data) {
            // Ignored unless BeginDrag found a scrollable range.
            if( !this.flgBtnDragStart) {
                return;
            }
            var posDragging = CommonBlk.convWorldPosToMCPosFLB( ((PointerEventData)data).position);
            // Vertical pointer movement since the drag began, in the converted units.
            var dicfference = posDragging.y - this.posBtnDragStart.y;
            var scrollPixels = this.getMenuScrollHeight();

            // Converts movement to a fraction of the scroll range. Example: range 200, start 0.5,
            // pointer up by 50 gives 0.5 - 50/200 = 0.25.
            var newPosY = this.dragStartVerticalPosY - dicfference / scrollPixels;
            // Clamped to 0..1 so the content cannot scroll past either end.
            newPosY = Mathf.Min( 1.0f, Mathf.Max( 0f, newPosY));
            this.scrollRect.verticalNormalizedPosition = newPosY;
        }
        //---------------------------------------------------------------------
        // メニューバーのボタンドラッグ終了
        private void eventBtn_EndDrag( BaseEventData data) {
            if( !this.flgBtnDragStart) {
                return;
            }
            // Clearing the flag lets later clicks run their actions again.
            this.flgBtnDragStart = false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メニューバーの全体の高さと、メニューバーが見えている高さの差分
        /// </summary>
        /// <returns>メニューバーの全体の高さと、メニューバーが見えている高さの差分</returns>
        private float getMenuScrollHeight() {
            // Content height minus viewport height; zero or negative means everything is visible.
            var rtfViewport = this.goViewport.GetComponent<RectTransform>();

            // スクロール可能距離
            return this.goContent.GetComponent<RectTransform>().rect.height 
                   - rtfViewport.rect.height;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// メニューを、マウスホイールでスクロール
        /// </summary>
        /// <param name="data">イベント情報</param>
        private void eventBtn_Scroll( BaseEventData data) {
            // Wheel delta on the vertical axis.
            float verScroll = ((PointerEventData)data).scrollDelta.y;
            var scrollPixels = this.getMenuScrollHeight();

            float curPos = this.scrollRect.verticalNormalizedPosition;
            // Scales the delta by the range and the ScrollRect sensitivity. Example: delta 1,
            // range 200, sensitivity 10 gives +0.05.
            curPos += (verScroll / scrollPixels * this.scrollRect.scrollSensitivity);
            // Kept within 0..1 like the drag handler.
            curPos = CommonSub.limitValueFloat( curPos, 0, 1);
            this.scrollRect.verticalNormalizedPosition = curPos;
        }
    }
}
