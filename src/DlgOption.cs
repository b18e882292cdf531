/*
 * Edits the application settings: the mesh grid count, the mesh and palette block sizes, the user
 * level, the register count, palette hiding, toio block use and the display language. Awake looks
 * up the controls, hooks the default button and shows the toio panel only on some platforms. Start
 * fills every control from Settings without raising change events. The toggle handlers only re-run
 * the enable and disable rules. Nothing is written until OK: setSettings then copies the controls
 * into Settings, refreshes the affected parts of the main screen and may show a restart message,
 * and afterwards the settings are saved. The default button only refills the controls, so Cancel
 * still discards it.
 */
namespace ProgrammingBlock
{
  using System.Collections.Generic;
  using ObdeMex;
  using UnityEngine.UI;

  /// <summary>
  /// 設定ダイアログ
  /// </summary>
  public class DlgOption : DlgCommon
  {
    /// <summary>ダイアログ表示</summary>
    public static UnityEngine.GameObject dlgShow()
    {
      return DlgCommon.createDlg("DlgOption");
    }

    // [メッシュ数]の定数
    private System.Drawing.Point CMeshNumMin = new System.Drawing.Point(10, 2);     // 最小値
    private System.Drawing.Point CMeshNumMax = new System.Drawing.Point(100, 30);   // 最大値

    // 標準の編集部品
    private Dropdown drpMeshNumX;
    private Dropdown drpMeshNumY;
    private Toggle tglMeshSizeXS;
    private Toggle tglMeshSizeS;
    private Toggle tglMeshSizeM;
    private Toggle tglMeshSizeL;
    private Toggle tglMeshSizeXL;

    private Toggle tglPaletBlkSizeXS;
    private Toggle tglPaletBlkSizeS;
    private Toggle tglPaletBlkSizeM;
    private Toggle tglPaletBlkSizeL;
    private Toggle tglPaletBlkSizeXL;

    private Toggle tglUserLevelNovice;
    private Toggle tglUserLevelAdvanced;
    private Toggle tglNumRegDef;
    private Toggle tglNumRegMax;
    private Toggle tglRegCmtUseDefault;
    private Toggle tglUseToioBlocks;
    /// <summary>
    /// The toio toggle's container; its children are enabled or disabled as a group by
    /// dispControls.
    /// </summary>
    private UnityEngine.UI.Image pnlUseToioBlocks;

    private Button btnShowDefault;
    private Toggle tglPaletHide;
    private Toggle tglLangSystem;
    private Toggle tglLangOverride;
    private Dropdown drpLangOverride;
    /// <summary>
    /// These are dropdown option indices, so they must match the order of the options in the
    /// prefab's language dropdown.
    /// </summary>
    private const int CDrpLangOverride_en = 0;  // 言語切り替えドロップダウンの言語
    private const int CDrpLangOverride_ja = 1;

    /// <summary>
    /// awake
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      // コンポーネントを作る
      this.drpMeshNumX = CommonUnity.getCompDecendant<Dropdown>(this.gameObject, "drpMeshNumX");
      this.drpMeshNumY = CommonUnity.getCompDecendant<Dropdown>(this.gameObject, "drpMeshNumY");
      this.tglMeshSizeXS = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglMeshSizeXS");
      this.tglMeshSizeS = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglMeshSizeS");
      this.tglMeshSizeM = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglMeshSizeM");
      this.tglMeshSizeL = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglMeshSizeL");
      this.tglMeshSizeXL = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglMeshSizeXL");

      this.tglPaletBlkSizeXS = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletBlkSizeXS");
      this.tglPaletBlkSizeS = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletBlkSizeS");
      this.tglPaletBlkSizeM = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletBlkSizeM");
      this.tglPaletBlkSizeL = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletBlkSizeL");
      this.tglPaletBlkSizeXL = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletBlkSizeXL");

      this.tglUserLevelNovice = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglUserLevelNovice");
      this.tglUserLevelAdvanced = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglUserLevelAdvanced");
      this.tglNumRegDef = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglNumRegDef");
      this.tglNumRegMax = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglNumRegMax");
      this.tglRegCmtUseDefault = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglRegCmtUseDefault");
      this.tglUseToioBlocks = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglUseToioBlocks");
      this.pnlUseToioBlocks = CommonUnity.getCompDecendant<Image>(this.gameObject, "pnlUseToioBlocks");

      this.btnShowDefault = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnShowDefault");
      this.tglPaletHide = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglPaletHide");
      this.tglLangSystem = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglLangSystem");
      this.tglLangOverride = CommonUnity.getCompDecendant<Toggle>(this.gameObject, "tglLangOverride");
      this.drpLangOverride = CommonUnity.getCompDecendant<Dropdown>(this.gameObject, "drpLangOverride");
      this.btnShowHelp = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnShowHelp");

      // 各編集部品にイベントを追加する
      this.btnShowDefault.onClick.AddListener(this.btnShowDefault_Click);
      // Keeps this dialog's size fixed when the screen orientation changes.
      this.noResizeByOrientation = true;    // 回転してもサイズ変更しない
      // The toio panel is shown only on tablet or phone, WebGL and macOS; elsewhere it is hidden.
      if(CommonUnity.isPlatformTabletOrPhone() || CommonUnity.isPlatformWebGL() || CommonUnity.isPlatformMacOS()){
        // タブレットかWebGLかMacなら、ブロック利用可能に
        CommonUnity.setCompActive(this.pnlUseToioBlocks, true);
      }else{
        // そうでなければ、利用不可に
        CommonUnity.setCompActive(this.pnlUseToioBlocks, false);
      }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    protected override void Start()
    {
      // The controls are filled in Start rather than Awake, after the base class has run its own
      // Start.
      base.Start();

      // 設定の表示
      this.showSettings();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    protected override void Update()
    {
      base.Update();
    }

    /// <summary>
    /// [OK]ボタン押下
    /// </summary>
    protected override void btnOK_Click()
    {
      // setSettings runs before writeSettings, so the saved values are the new ones. Any restart
      // message from setSettings is still open when the save and close happen.
      this.setSettings(); // 設定
      this.main.regMain.writeSettings();    // 設定を保存する
      this.closeDlg();
    }

    /// <summary>
    /// [標準に戻す]ボタン押下
    /// </summary>
    private void btnShowDefault_Click()
    {
      // Refills the controls with default values only; Settings does not change until OK is
      // pressed.
      this.showDefault();
    }

    /// <summary>
    /// 操作部品の有効化と無効化
    /// </summary>
    private void dispControls()
    {
      // Toggle handlers can fire before Awake has found the controls, so a null field means there
      // is nothing to update yet.
      if(this.tglUseToioBlocks == null) return;    // Awake前はnull
      // The language dropdown is usable only while the override toggle is on.
      CommonUnity.setCompEnable(this.drpLangOverride, this.tglLangOverride.isOn);
      CommonUnity.setPanelChildrenEnable(this.pnlUseToioBlocks, this.tglUserLevelAdvanced.isOn);
      // Leaving the advanced level clears the toio toggle, and setSettings also forces toio use
      // off for the novice level.
      if(!this.tglUserLevelAdvanced.isOn) this.tglUseToioBlocks.isOn = false;
    }

    /// <summary>
    /// 設定の表示
    /// </summary>
    private void showSettings()
    {
      // The dropdowns are rebuilt from the min-max ranges each time, with the stored grid counts
      // selected.
      this.initMeshNumDropdown(this.drpMeshNumX, this.CMeshNumMin.X, this.CMeshNumMax.X, Settings.meshNumRegu.X);
      this.initMeshNumDropdown(this.drpMeshNumY, this.CMeshNumMin.Y, this.CMeshNumMax.Y, Settings.meshNumRegu.Y);
      // Only the x component of the stored size is compared. A size equal to none of the five
      // constants leaves every size toggle off.
      this.tglMeshSizeXS.SetIsOnWithoutNotify(Settings.meshSize.x == Settings.CMeshSizeXS);
      this.tglMeshSizeS.SetIsOnWithoutNotify(Settings.meshSize.x == Settings.CMeshSizeS);
      this.tglMeshSizeM.SetIsOnWithoutNotify(Settings.meshSize.x == Settings.CMeshSizeM);
      this.tglMeshSizeL.SetIsOnWithoutNotify(Settings.meshSize.x == Settings.CMeshSizeL);
      this.tglMeshSizeXL.SetIsOnWithoutNotify(Settings.meshSize.x == Settings.CMeshSizeXL);

      this.tglPaletBlkSizeXS.SetIsOnWithoutNotify(Settings.paletBlkSize.x == Settings.CMeshSizeXS);
      this.tglPaletBlkSizeS.SetIsOnWithoutNotify(Settings.paletBlkSize.x == Settings.CMeshSizeS);
      this.tglPaletBlkSizeM.SetIsOnWithoutNotify(Settings.paletBlkSize.x == Settings.CMeshSizeM);
      this.tglPaletBlkSizeL.SetIsOnWithoutNotify(Settings.paletBlkSize.x == Settings.CMeshSizeL);
      this.tglPaletBlkSizeXL.SetIsOnWithoutNotify(Settings.paletBlkSize.x == Settings.CMeshSizeXL);

      this.tglUserLevelNovice.SetIsOnWithoutNotify(Settings.userLevel == Settings.CUserLevel_Novice);
      this.tglUserLevelAdvanced.SetIsOnWithoutNotify(Settings.userLevel == Settings.CUserLevel_Advanced);
      this.tglUserLevelAdvanced.SetIsOnWithoutNotify(Settings.userLevel == Settings.CUserLevel_Advanced);
      this.tglUseToioBlocks.SetIsOnWithoutNotify(Settings.flgUseToioBlocks);
      this.tglPaletHide.SetIsOnWithoutNotify(Settings.flgPaletHide);
      // A register count equal to neither constant leaves both toggles off.
      this.tglNumRegDef.SetIsOnWithoutNotify(Settings.numRegRegu == Settings.CNumRegDef);
      this.tglNumRegMax.SetIsOnWithoutNotify(Settings.numRegRegu == Settings.CNumRegMax);
      this.tglRegCmtUseDefault.SetIsOnWithoutNotify(Settings.flgRegCmtUseDefault);

      // 言語設定
      this.tglLangSystem.SetIsOnWithoutNotify(Settings.languageSetting == "system");
      this.tglLangOverride.SetIsOnWithoutNotify(Settings.languageSetting != "system");
      // The dropdown shows the resolved language, so it also shows the active language when the
      // system setting is chosen.
      this.setDrpLangOverride(Settings.getLanguage());

      // Runs last so the enable rules see the toggle states set above.
      this.dispControls();
    }

    /// <summary>
    /// 言語切り替えのドロップダウンリストの設定
    /// </summary>
    /// <param name="lang">言語</param>
    private void setDrpLangOverride(string lang)
    {
      // 言語設定を表示する
      foreach(Dropdown.OptionData op in this.drpLangOverride.options){
        // Option texts pass through the resource string conversion, and each option is written
        // only when the conversion changes its text.
        string s = CommonSub.convResString(op.text);
        if(op.text != s) op.text = s;
      }
      // Any language other than en or ja leaves the dropdown on its current selection.
      switch(lang){
      case "en":
        this.drpLangOverride.value = CDrpLangOverride_en;
        break;
      case "ja":
        this.drpLangOverride.value = CDrpLangOverride_ja;
        break;
      }
    }

    /// <summary>
    /// 言語切り替えのドロップダウンリストから言語を取得する
    /// </summary>
    /// <returns>言語</returns>
    private string getDrpLangOverride()
    {
      // An index outside the two known options falls back to "en".
      switch(this.drpLangOverride.value){
      case CDrpLangOverride_en:
        return "en";
      case CDrpLangOverride_ja:
        return "ja";
      default:
        return "en";
      }
    }

    /// <summary>
    /// 編集部品の有効化と無効化
    /// </summary>
    private void setEnable()
    {
    }

    /// <summary>
    /// 全てのデフォルト設定の表示
    /// </summary>
    private void showDefault()
    {
      // メッシュ数はドロップダウンに設定
      this.initMeshNumDropdown(this.drpMeshNumX, this.CMeshNumMin.X, this.CMeshNumMax.X, Settings.CMeshNumDefault.X);
      // Same dropdown rebuild as showSettings, but the default grid counts are selected.
      this.initMeshNumDropdown(this.drpMeshNumY, this.CMeshNumMin.Y, this.CMeshNumMax.Y, Settings.CMeshNumDefault.Y);

      // メッシュのサイズラジオボタン
      this.tglMeshSizeXS.SetIsOnWithoutNotify(Settings.meshSizeDefault == Settings.CMeshSizeXS);
      this.tglMeshSizeS.SetIsOnWithoutNotify(Settings.meshSizeDefault == Settings.CMeshSizeS);
      this.tglMeshSizeM.SetIsOnWithoutNotify(Settings.meshSizeDefault == Settings.CMeshSizeM);
      this.tglMeshSizeL.SetIsOnWithoutNotify(Settings.meshSizeDefault == Settings.CMeshSizeL);
      this.tglMeshSizeXL.SetIsOnWithoutNotify(Settings.meshSizeDefault == Settings.CMeshSizeXL);

      // ブロックサイズ
      this.tglPaletBlkSizeXS.SetIsOnWithoutNotify(Settings.paletBlkSizeDefault == Settings.CMeshSizeXS);
      this.tglPaletBlkSizeS.SetIsOnWithoutNotify(Settings.paletBlkSizeDefault == Settings.CMeshSizeS);
      this.tglPaletBlkSizeM.SetIsOnWithoutNotify(Settings.paletBlkSizeDefault == Settings.CMeshSizeM);
      this.tglPaletBlkSizeL.SetIsOnWithoutNotify(Settings.paletBlkSizeDefault == Settings.CMeshSizeL);
      this.tglPaletBlkSizeXL.SetIsOnWithoutNotify(Settings.paletBlkSizeDefault == Settings.CMeshSizeXL);

      // ユーザレベル
      this.tglUserLevelNovice.SetIsOnWithoutNotify(true);
      this.tglUserLevelAdvanced.SetIsOnWithoutNotify(false);
      this.tglUseToioBlocks.SetIsOnWithoutNotify(false);
      this.tglPaletHide.SetIsOnWithoutNotify(false);
      this.tglNumRegDef.SetIsOnWithoutNotify(true);
      this.tglNumRegMax.SetIsOnWithoutNotify(false);
      this.tglRegCmtUseDefault.SetIsOnWithoutNotify(false);

      // 言語設定
      this.tglLangSystem.SetIsOnWithoutNotify(true);
      this.tglLangOverride.SetIsOnWithoutNotify(false);
      // With the system setting restored, the dropdown shows the system language.
      this.setDrpLangOverride(Settings.getLanguageSystem());

      this.dispControls();    // 操作部品の有効化と無効化
    }

    /// <summary>
    /// 設定を値に反映
    /// </summary>
    private void setSettings()
    {
      // The old values are captured just before each setting changes, so that the refresh steps
      // below run only for what actually changed.
      int userLevelOld = 0;
      bool toioBlocksOld = false;
      bool paletHideOld = false;
      string langOld;

      // メッシュ数
      Settings.meshNumRegu.X = System.Convert.ToInt32(this.drpMeshNumX.captionText.text);
      Settings.meshNumRegu.Y = System.Convert.ToInt32(this.drpMeshNumY.captionText.text);

      // メッシュのサイズ
      float size = Settings.CMeshSizeM;
      if(this.tglMeshSizeXS.isOn) size = Settings.CMeshSizeXS;
      if(this.tglMeshSizeS.isOn) size = Settings.CMeshSizeS;
      if(this.tglMeshSizeM.isOn) size = Settings.CMeshSizeM;
      if(this.tglMeshSizeL.isOn) size = Settings.CMeshSizeL;
      if(this.tglMeshSizeXL.isOn) size = Settings.CMeshSizeXL;
      Settings.meshSize = new UnityEngine.Vector2(size, size);

      // ブロックサイズ
      var paletBlkSizeOld = Settings.paletBlkSize;
      size = Settings.CMeshSizeM;
      if(this.tglPaletBlkSizeXS.isOn) size = Settings.CMeshSizeXS;
      if(this.tglPaletBlkSizeS.isOn) size = Settings.CMeshSizeS;
      if(this.tglPaletBlkSizeM.isOn) size = Settings.CMeshSizeM;
      if(this.tglPaletBlkSizeL.isOn) size = Settings.CMeshSizeL;
      if(this.tglPaletBlkSizeXL.isOn) size = Settings.CMeshSizeXL;
      Settings.paletBlkSize = new UnityEngine.Vector2(size, size);

      // ユーザレベル
      userLevelOld = Settings.userLevel;
      // If neither user level toggle is on, the stored level is kept. The register count below
      // follows the same rule.
      if(this.tglUserLevelNovice.isOn) Settings.userLevel = Settings.CUserLevel_Novice;
      if(this.tglUserLevelAdvanced.isOn) Settings.userLevel = Settings.CUserLevel_Advanced;

      // プログラム再生レジスタ数
      if(this.tglNumRegDef.isOn) Settings.numRegRegu = Settings.CNumRegDef;
      if(this.tglNumRegMax.isOn) Settings.numRegRegu = Settings.CNumRegMax;
      Settings.flgRegCmtUseDefault = this.tglRegCmtUseDefault.isOn;
      paletHideOld = Settings.flgPaletHide;
      Settings.flgPaletHide = this.tglPaletHide.isOn;
      toioBlocksOld = Settings.flgUseToioBlocks;
      // The novice level always turns toio blocks off, whatever the toggle shows.
      if(this.tglUserLevelNovice.isOn){
        Settings.flgUseToioBlocks = false;
      }else{
        Settings.flgUseToioBlocks = this.tglUseToioBlocks.isOn;
      }

      // 言語設定
      langOld = Settings.getLanguage();
      if(this.tglLangSystem.isOn){
        Settings.languageSetting = "system";
      }else{
        Settings.languageSetting = this.getDrpLangOverride();
      }

      // ブロック先頭、ユーザブロックエリアサイズを調整する
      this.main.getListBlkUserMng().resetScrollPanelAll();
      this.main.getListBlkUserMng().setPanelSizeAll();
      this.main.runMain.setNumRegCur(Settings.numRegRegu, false);

      // Toio接続ボタンの表示を切り替え
      if(toioBlocksOld != Settings.flgUseToioBlocks){
        this.main.toioMain.setToioDisp();
      }

      // ユーザレベルに合わせてパレットのブロックを調整する
      if(userLevelOld != Settings.userLevel){
        // ユーザレベルを変えたとき
        this.main.changeUserLevel();
      }else if(!(paletBlkSizeOld == Settings.paletBlkSize && toioBlocksOld == Settings.flgUseToioBlocks)){
        // ブロックサイズかToio表示を変えたとき
        this.main.panelPalet.showBlks();
      }
      // Changing palette hiding triggers a resize of the palette panel.
      if(paletHideOld != Settings.flgPaletHide){
        this.main.panelPalet.eventResize();
      }

      // 言語が変わったら再起動を促すメッセージを出す
      if(langOld != Settings.getLanguage()){
        string msg;
        if(CommonUnity.isPlatformWebGL()){
          msg = CommonBlk.convMsgIDToString("S3002_LangChangedWebGL");
        }else{
          msg = CommonBlk.convMsgIDToString("S3001_LangChanged");
        }
        // The toio authorization check is deferred until the message is dismissed, whatever the
        // result. Without a language change it runs at once.
        CommonBlk.subMessage(msg, delegate (ENDialogResult reeult){
          this.checkToioAuthorization();
        });
      }else{
        this.checkToioAuthorization();
      }
    }

    /// <summary>
    /// Toio使用の認可
    /// </summary>
    private void checkToioAuthorization()
    {
      // The authorization check runs only when toio blocks end up enabled.
      if(Settings.flgUseToioBlocks){
        this.main.toioMain.checkAuthorizationStatus();
      }
    }

    /// <summary>
    /// ドロップダウンのドロップボックス作成
    /// </summary>
    /// <param name="drop">ドロップ</param>
    /// <param name="minValue">最小値</param>
    /// <param name="maxValue">最大値</param>
    /// <param name="curValue">現在値</param>
    private void initMeshNumDropdown(Dropdown drop, int minValue, int maxValue, int curValue)
    {
      // Builds one option per integer from minValue to maxValue inclusive, so an option's index is
      // its value minus minValue. For example, min 10, max 100 and current 25 give 91 options with
      // index 15 selected.
      drop.ClearOptions();
      List<string> lst = new List<string>();
      for(int i = minValue; i <= maxValue; i ++){
        lst.Add(i.ToString());
      }
      drop.AddOptions(lst);
      drop.value = curValue - minValue;
    }

    /// <summary>Toioブロック利用スイッチ値更新</summary>
    /// <param name="isOn">スイッチ</param>
    public void eventTglUseToioBlocks_ValueChange(bool isOn)
    {
      // Turning toio on shows a message only when the language is not Japanese. The message ID
      // itself is passed to subMessage.
      if(Settings.getLanguage() != "ja"){
        if(isOn) CommonBlk.subMessage("S2006_SetUseToioBlocks", null);
      }
      this.dispControls();
    }

    /// <summary>言語変更スイッチ値更新</summary>
    /// <param name="isOn">スイッチ</param>
    public void eventTglLangOverride_ValueChange(bool isOn)
    {
      // Re-applies the rule that the language dropdown follows the override toggle.
      this.dispControls();
    }

    /// <summary>上級者スイッチ変更</summary>
    /// <param name="isOn">スイッチ</param>
    public void eventTglUserLevelNovice_ValueChanged(bool isOn)
    {
      // Re-applies the level-dependent rules, which may also clear the toio toggle.
      this.dispControls();
    }

    /// <summary>ヘルプの起動</summary>
    public void eventBtnShowHelp_PointerClick()
    {
      // Passes this dialog to the help panel when switching help mode on.
      this.main.pnlShowHelp.setShowHelpMode(true, this);
    }
  }
}
