/*
 * Acts as the root controller of the block-programming screen. Awake finds child panels by object
 * name and creates the helper managers, Start builds and shows the main block program, and Update
 * polls each frame for resizing, right-button flicks, the Escape key, focus changes and
 * trash-button state. A static instance lets other code reach it through getCanvMain. File
 * handling runs as a chain of callbacks: open, clear and exit first pass through saveIf, which may
 * ask to save before going on. curFilePath is the shared state that decides whether save writes
 * directly or prompts, and what the title shows.
 */
using System;
using System.IO;
using ObdeMex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using toio;
using toio.Simulator;


namespace ProgrammingBlock {
public class CanvMain : MonoBehaviour {

	/// <summary>
	/// Cached instance returned by getCanvMain; Awake fills it first so that code later in Awake
	/// can use main.
	/// </summary>
	private static CanvMain main;
	/// <summary>
	/// Reference resolution the screen is compared against in setMainCanvScale, short side to short
	/// side and long side to long side.
	/// </summary>
	private Vector2  CDefaultResolution = new Vector2(1920f, 1080f);
	private System.Drawing.Point meshPos = new System.Drawing.Point(0, 0);

	public  RectTransform rtfMain;
	public  PanelPalet panelPalet;	public Image panelPaletBase;	public PanelRun panelRun;
	private ListBlkUserMng listBlkUserMng;	
	public  RunMain runMain;	
	public  MenuMain menuMain;	public MenuHelp menuHelp;
	public  RDWRMain rdwrMain;
	public  PnlDrawAreaMain pnlDrawAreaMain;	public PnlWriteAreaMain pnlWriteAreaMain;	public PnlRegAreaMain pnlRegAreaMain;
	public  PnlToolTip pnlToolTip;	public  PnlShowHelp pnlShowHelp;
	private Button btnTrashCan;	public Button btnShowHelp;
	public  InpNumQuavedexKeyboard inpNumQuavedexKeyboard;	public PnlArrowKeyboard pnlArrowKeyboard;	public PnlNumQuavedexShowAll pnlNumQuavedexShowAll;
	public  CLListUndo listUndo;
	public  RegMain regMain;
	public  BlksCopyPaste blksCopyPaste;
	public  PanelProgram panelProgram;	public PanelMain panelMain;
	public  ToioMain toioMain;

	private Text    txtCanvMainTitle;
	private Vector2 lastRTFSize;
	private float   lastKeyboardHeight;
	private GameObject lastSelectedGO   = null;
	private DeviceOrientation lastOrientation;
	private BlkUserMng  curBlkUserMng;
	private Vector2 touchStartPos;
	private Vector2 touchEndPos;
	private float   touchStartTime;
	/// <summary>
	/// Minimum travel in screen pixels, per axis, for a right-button drag to count as a flick.
	/// </summary>
	private Vector2 flickSizeMin	 = new Vector2(30f, 30f);
	/// <summary>
	/// The dominant axis must beat the other by more than this many pixels, so near-diagonal drags
	/// give no direction.
	/// </summary>
	private float   flickDirDiffMin	 = 5f;
	/// <summary>
	/// Maximum seconds between press and release; slower drags are ignored.
	/// </summary>
	private float   flickIntervalMax = 1f;
	/// <summary>
	/// Keys polled by checkKeys each frame; only Escape has a handler in eventKeys_KeyDown.
	/// </summary>
	private	KeyCode[] checkKeyDown	= new KeyCode[] {
			KeyCode.Escape,};

	/// <summary>
	/// Empty means the program has no file on the device, so save prompts for a name and the title
	/// shows no file name.
	/// </summary>
	private string curFilePath       = "";


	private void Awake() {
		// Sets the static main first, because ListBlkUserMng below is constructed with it.
		getCanvMain();
		rtfMain = CommonUnity.getRootRTF().GetComponent<RectTransform>();

		regMain = new RegMain(this);
		// Settings are read before initLanguage and init, which take the language and the user
		// level from Settings.
		regMain.readSettings();
		initLanguage();

		txtCanvMainTitle = CommonUnity.getCompDecendant <Text>         (gameObject, "txtCanvMainTitle");
		pnlDrawAreaMain  = CommonUnity.getCompDecendant <PnlDrawAreaMain>  (gameObject, "pnlDrawAreaMain");
		pnlWriteAreaMain = CommonUnity.getCompDecendant <PnlWriteAreaMain> (gameObject, "pnlWriteAreaMain");
		pnlRegAreaMain   = CommonUnity.getCompDecendant <PnlRegAreaMain>   (gameObject, "pnlRegAreaMain");
		panelRun         = CommonUnity.getCompDecendant <PanelRun>         (gameObject, "panelRun");
		menuMain         = CommonUnity.getCompDecendant <MenuMain>         (gameObject, "menuMain");
		menuHelp         = CommonUnity.getCompDecendant <MenuHelp>         (gameObject, "menuHelp");
		runMain          = CommonUnity.getGODecendant   (gameObject, "pnlCommandArea").GetComponent<RunMain>();
		pnlToolTip       = CommonUnity.getCompDecendant <PnlToolTip>       (gameObject, "pnlToolTip");
		panelProgram 	 = CommonUnity.getCompDecendant <PanelProgram>     (gameObject, "panelProgram");
		panelMain	 	 = CommonUnity.getCompDecendant <PanelMain>        (gameObject, "panelMain");
		inpNumQuavedexKeyboard= CommonUnity.getCompDecendant <InpNumQuavedexKeyboard>(gameObject, "inpNumQuavedexKeyboard");
		pnlArrowKeyboard = CommonUnity.getCompDecendant <PnlArrowKeyboard> (gameObject, "pnlArrowKeyboard");
		pnlNumQuavedexShowAll= CommonUnity.getCompDecendant <PnlNumQuavedexShowAll>(gameObject, "pnlNumQuavedexShowAll");
		panelPaletBase   = CommonUnity.getCompDecendant <Image>            (gameObject, "panelPaletBase");
		panelPalet       = CommonUnity.getCompDecendant <PanelPalet>       (gameObject, "panelPalet");
		pnlShowHelp      = CommonUnity.getCompDecendant <PnlShowHelp>      (gameObject, "pnlShowHelp");
		btnTrashCan      = CommonUnity.getCompDecendant <Button>           (gameObject, "btnTrashCan");
		btnShowHelp      = CommonUnity.getCompDecendant <Button>           (gameObject, "btnShowHelp");
		listBlkUserMng     = new ListBlkUserMng(main);
		rdwrMain           = new RDWRMain(this);
		blksCopyPaste      = new BlksCopyPaste(this);
		toioMain           = new ToioMain(this);
		listUndo           = new CLListUndo(this);
		

		// Runs only after txtCanvMainTitle has been found, since setMainCanvTitle writes to it.
		init();
	}


	void Start() {

		CommonBlk.initControlsCommon(gameObject);
		listBlkUserMng.newMngMain();	//必ずPanelPalet.Startの後に
		listBlkUserMng.showInFormMain(true);
		toioMain.setToioDisp();

		CommonUnity.showAndroidStatusBar(true);
	}


	void Update() {

		checkResize();
		checkFlick();
		checkKeys();
		checkEventGOSelect();
		checkOrientation();
		checkButtonStatus();
		updateOthers();
	}


	/// <summary>
	/// Finds the GameObject named CanvMain only while main is null; later calls return the cached
	/// component.
	/// </summary>
	public static CanvMain getCanvMain() {
	
	    if (main != null) {
	        return main;
	    }

	    main = GameObject.Find("CanvMain").GetComponent<CanvMain>();
	    return main;
	}
	
	
	private void updateOthers() {
	}
	

	private void init() {
		setMainCanvScale();
		setMainCanvTitle();

		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	

	private void initLanguage() {
		CommonSub.initResourceString(Settings.getLanguage());
	}


	/// <summary>
	/// On tablets and phones the scale factor is the smaller of the short-side and long-side ratios
	/// to 1920x1080, times (dpi/96)^0.45; other platforms use 1. Example: a 2560x1440 screen at 400
	/// dpi gives ratios 1.333 and 1.333 and a DPI factor of about 1.90, so a scale near 2.53.
	/// </summary>
	private void setMainCanvScale() {
	
		Vector2 resolution  = new Vector2(Screen.width, Screen.height);
		float defaultDPI    = 96f;
		// A reported DPI below 96, including 0, counts as 96, so the DPI factor never drops below
		// 1.
		float deviceDPI     = Mathf.Max(Screen.dpi, defaultDPI);
		float scaleshorter  = Mathf.Min(resolution.x, resolution.y) / Mathf.Min(CDefaultResolution.x, CDefaultResolution.y);
		float scalelonger   = Mathf.Max(resolution.x, resolution.y) / Mathf.Max(CDefaultResolution.x, CDefaultResolution.y);
		float scale 		= Mathf.Min(scaleshorter, scalelonger);
		float scaleDPI      = Mathf.Pow(deviceDPI/defaultDPI, 0.45f);
		float canvScale     ;
		
		if (CommonUnity.isPlatformTabletOrPhone()) {
			canvScale = scale * scaleDPI;
		} else if (CommonUnity.isPlatformWebGL()) {
			canvScale = 1f;
		} else {
			canvScale = 1f;
		}
		
		main.GetComponent<CanvasScaler>().scaleFactor = canvScale;
	
	}


	public float getMainCanvScale() {
		return main.GetComponent<CanvasScaler>().scaleFactor;
	}


	/// <summary>
	/// Screen size in canvas units; for example, a 1920x1080 screen at scale 1.5 gives 1280x720.
	/// </summary>
	public Vector2 getMainCanvSize() {
		return new Vector2(Screen.width, Screen.height) / getMainCanvScale();
	}


	/// <summary>
	/// Refreshes the title, then asks the menu, palette and main panel to update for the user level
	/// now in Settings.
	/// </summary>
	public void changeUserLevel() {
		
		setMainCanvTitle();
		
		menuMain.changeUserLevel();
		panelPalet.changeUserLevel();
		panelMain.changeUserLevel();
	}


	/// <summary>
	/// Without a file the title depends on the user level, and novices get their own string. With a
	/// file it is the standard title plus " - " and the file name without folders.
	/// </summary>
	private void setMainCanvTitle() {

	    if (string.IsNullOrEmpty(curFilePath)) {
			if (Settings.userLevel == Settings.CUserLevel_Novice) {
				txtCanvMainTitle.text = CommonSub.getResourceString("Str_CanvMain_Title_Novice");
			} else {
				txtCanvMainTitle.text = CommonSub.getResourceString("Str_CanvMain_Title");
			}
		} else {
	        txtCanvMainTitle.text = CommonSub.getResourceString("Str_CanvMain_Title") + " - " + Path.GetFileName(curFilePath);
	    }
	}


	/// <summary>
	/// Calls eventResize once for each change in the canvas rect size or the on-screen keyboard
	/// height, not every frame.
	/// </summary>
	private void checkResize() {

		Vector2 newRTFSize   = GetComponent<RectTransform>().rect.size;
		float   newKeyboardH = CommonUnity.getTouchScreenKeyboardHeight();
		if (lastRTFSize != newRTFSize || lastKeyboardHeight != newKeyboardH) {
			lastRTFSize     = newRTFSize;
			lastKeyboardHeight = newKeyboardH;
			eventResize();
		}
	}

	/// <summary>
	/// On Android, moves the root rect's top edge down by the status bar height. On iPhone, insets
	/// all four edges by the margins outside Screen.safeArea, converted to canvas units. Example: a
	/// screen 2436 high with a safe area starting at 102 and 2202 high leaves a top margin of 132
	/// pixels.
	/// </summary>
	public void eventResize() {

        if (CommonUnity.isPlatformAndroid()) {
			float top = CommonUnity.getAndroidStatusBarHeight();
			top = CommonBlk.convWorldHeightToMCHeight(top);
	        CommonUnity.setRTFOffsets(CommonUnity.getRootRTF().GetComponent<RectTransform>(), null, -top);
        } else if (CommonUnity.isPlatformIPhone()) {
			Rect rect = Screen.safeArea;
			float left  = CommonBlk.convWorldWidthToMCWidth(rect.x);
			float bottom= CommonBlk.convWorldHeightToMCHeight(rect.y);
			float right = CommonBlk.convWorldWidthToMCWidth(Screen.width - (rect.x + rect.width));
			float top   = CommonBlk.convWorldWidthToMCWidth(Screen.height - (rect.y + rect.height));
			CommonUnity.setRTFOffsets(CommonUnity.getRootRTF().GetComponent<RectTransform>(), left, -top, -right, bottom);
        }
		

		main.clearDisp(); // マウスのドラッグ操作途中で画面の向きが変わると正しい位置で組ブロックが作成されないので、clearしておく
		pnlArrowKeyboard.eventResize();
	}

	
	// ムービークリップ上のオブジェクトを消す
	public void clearDisp(bool noPaletSelect=false,	
						bool noPaletClose=false,		
						bool noBlksSelect=false,		
						bool noRunningClear=false,		
						bool noLargeEdit=false) {

		// The last three flags are passed to the current panel, and the first two skip clearing or
		// closing the palette. The run panel, both menus and the tooltip are cleared on every
		// call.
		getCurPanelBlks().clearDispAll( noBlksSelect, noRunningClear, noLargeEdit);
		if (noPaletClose == false) {
			panelPalet.closePalet();
		}
		if (noPaletSelect == false) {
			panelPalet.clearDispPalet(false);
		}
		panelRun.clearDisp();
		menuMain.openMenu(ENOnOffToggle.off);
		menuHelp.openMenu(ENOnOffToggle.off);
		pnlToolTip.hideToolTip();
	}

	
	/// <summary>
	/// If focus moved onto the numeric keyboard or a help element, it is put back on the previous
	/// object so the field being edited stays selected. Otherwise a change of focus fires deselect
	/// on the old object before select on the new one, then records the new one.
	/// </summary>
	private void checkEventGOSelect() {
		GameObject go = EventSystem.current.currentSelectedGameObject;
		if (inpNumQuavedexKeyboard.checkExistGO(go) && (lastSelectedGO != null)) {
			EventSystem.current.SetSelectedGameObject(lastSelectedGO);
			return;
		}
		if (checkHelpFeature(go) && (lastSelectedGO != null)) {
			EventSystem.current.SetSelectedGameObject(lastSelectedGO);
			return;
		}

		if (lastSelectedGO != go) {
		// 以前フォーカスされていたGameObjectがある場合
			if (lastSelectedGO != null) {
				eventGODeselect(lastSelectedGO);
			}
		// 現在のフォーカスGameObjectにイベントを処理させる
			if (go != null) {
				eventGOSelect(go);
			}
		// フォーカスのアップデート
			lastSelectedGO = go;
			}
		return;
			
	}	//checkEventGOSelect()

	
	/// <summary>
	/// True when the object is the help button, part of the help menu or the tooltip panel, or
	/// whenever the help display is open, whatever is selected.
	/// </summary>
	private bool checkHelpFeature(GameObject go) {
		if (go == btnShowHelp.gameObject) {
			return true;
		}
		if (menuHelp.checkExistGO(go)) {
			return true;
		}
		if (pnlShowHelp.getShowHelpShowing()) {
			return true;
		}
		if (go == pnlToolTip.gameObject) {
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Forwards the event to the block, the register item, or both if they own the object; an
	/// object owned by neither is ignored.
	/// </summary>
	private void eventGOSelect(GameObject go) {
		BlkBase blk = BlkBase.getBlkFromGO(go);
		if (blk != null) {
			blk.eventGOSelect(go);
		}
		PnlRegItem pnlRegItem = PnlRegItem.getPnlRegItemFromGO(go);
		if (pnlRegItem != null) {
			pnlRegItem.eventGOSelect(go);
		}
	}
	
	private void eventGODeselect(GameObject go) {
		BlkBase blk = BlkBase.getBlkFromGO(go);
		if (blk != null) {
			blk.eventGODeselect(go);
		}
		PnlRegItem pnlRegItem = PnlRegItem.getPnlRegItemFromGO(go);
		if (pnlRegItem != null) {
			pnlRegItem.eventGODeselect(go);
		}
	}
	
	
	private void checkOrientation() {
		if (lastOrientation != Input.deviceOrientation) {
			lastOrientation = Input.deviceOrientation;
		}
	}
	
	
	/// <summary>
	/// The trash button is enabled only while at least one block is selected on the current panel.
	/// </summary>
	private void checkButtonStatus() {
		
		if (getCurPanelBlks().getBlkSelectedCount() > 0) {
			btnTrashCan.setCompEnable(true);
		} else {
			btnTrashCan.setCompEnable(false);
		}
	}	//checkButtonStatus()

	
	/// <summary>
	/// Switching to the manager that is already current does nothing unless forceRefresh is set.
	/// The old panel's display is cleared while its run state is kept, then only the new manager's
	/// panel stays active and the title area shows its details.
	/// </summary>
	public void setCurBlkUserMng(BlkUserMng curMng, bool forceRefresh) {
	
		if ((curBlkUserMng == curMng) && !forceRefresh){
			return;
		}
		// The null-conditional covers the first call, when no manager is current yet.
		getCurPanelBlks()?.clearDispAll(false, true, false);
		curBlkUserMng = curMng;

		foreach (BlkUserMng mng in listBlkUserMng) {
			PanelBlks panelBlks = mng.getPanelBlks();
			if (mng == curMng) {
				panelBlks.gameObject.SetActive(true);
			} else {
				panelBlks.gameObject.SetActive(false);
			}
		}
			
		panelMain.panelProgTitle.showBlkUserInfo(curMng);
	}
	
	
	public ListBlkUserMng getListBlkUserMng() {
		return listBlkUserMng;
	}
	
	
	public BlkUserMng getCurBlkUserMng() {
		return curBlkUserMng;
	}
	
	
	/// <summary>
	/// Null until a manager has been made current.
	/// </summary>
	public PanelBlks getCurPanelBlks() {
		return curBlkUserMng?.getPanelBlks();
	}


	public void refreshCurBlkUserMngHeader() {
	
		panelMain.panelProgTitle.showBlkUserInfo(getCurBlkUserMng());
				
	}

	
	
	/// <summary>
	/// Watches the right mouse button. A press records the position and the real time. A release
	/// within flickIntervalMax seconds classifies the drag and passes it, with its start point in
	/// canvas units, to the palette.
	/// </summary>
	private void checkFlick() {
	
		if (Input.GetKeyDown(KeyCode.Mouse1)) {
			touchStartPos  = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			touchStartTime = Time.realtimeSinceStartup;
		}
		if (Input.GetKeyUp(KeyCode.Mouse1)) {
			touchEndPos  = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

			// フリック横方向移動チェック
			if (Time.realtimeSinceStartup - touchStartTime < flickIntervalMax) {
				ENFlickDirection dir = chkFlickDir();
				if (dir != ENFlickDirection.none) {
		        	eventFlick(dir, CommonBlk.convWorldPosToMCPosFLB(touchStartPos));
				}
			}

		}

		return;
	}

	/// <summary>
	/// Example: a drag of (50, 10) passes the horizontal test, since 10+5 &lt; 50 and 50 &gt; 30,
	/// so it gives right. A drag of (40, 38) fails both tests and gives none. Upward y is positive,
	/// as in Input.mousePosition.
	/// </summary>
	private ENFlickDirection chkFlickDir() {

		float x = touchEndPos.x - touchStartPos.x;
		float y = touchEndPos.y - touchStartPos.y;
		ENFlickDirection dir = ENFlickDirection.none;

		if (((Mathf.Abs(y) + flickDirDiffMin) < Mathf.Abs(x))) {
			if (flickSizeMin.x < x) {
				dir = ENFlickDirection.right;
			}
			if (x < -flickSizeMin.x) {
				dir = ENFlickDirection.left;
			}
		}
		if (((Mathf.Abs(x) + flickDirDiffMin) < Mathf.Abs(y))) {
			if (flickSizeMin.y < y) {
				dir = ENFlickDirection.up;
			}
			if (y < -flickSizeMin.y) {
				dir = ENFlickDirection.down;
			}
		}
		return dir;
	}

	private void eventFlick(ENFlickDirection dir, Vector2 startMCPos) {
		panelPalet.eventFlick(dir, startMCPos);
	}
	
	
	private void checkKeys() {
	
		foreach (KeyCode kCode in checkKeyDown) {
			if (Input.GetKeyDown(kCode)) {
				eventKeys_KeyDown(kCode);
			}
		}
	}	//checkKeys()

	
	public void eventBtnMenuOpen_Click() {		
		menuMain.openMenu(ENOnOffToggle.toggle);
	}	// eventBtnMenuOpen_Click()

	
	private void eventKeys_KeyDown(KeyCode keyCode) {

		if (keyCode == KeyCode.Escape) {
			eventKeys_KeyDown_Escape();
			return;
		}
		return;		
	}	//eventKeys_KeyDown()

	/// <summary>
	/// Escape first closes the current dialog. Only when no dialog is open, and only on Android,
	/// does it start the exit chain.
	/// </summary>
	private void eventKeys_KeyDown_Escape() {
		DlgCommon dlg = DlgCommon.getCurDlg();
		if (dlg != null) {
			dlg.closeDlg();
            return;
        }
		if (Application.platform == RuntimePlatform.Android) {
			exitProgramSaveIf();
		}

	}


	public void eventBtnTrashCan_Click() {       
        main.menuMain.deleteBlks();
	}

	public void eventBtnShowHelp_Click() {       
		// 説明文表示スイッチ
		// 4.7より、ゴミ箱ボタンからヘルプボタンに変更
        menuHelp.openMenu(ENOnOffToggle.toggle);
	}
	
	/// <summary>
	/// Passes noRunningClear as true, so a title click clears selection, palette and menus but
	/// leaves a running program's state alone.
	/// </summary>
	public void eventPnlCanvMainTitle_Click(BaseEventData data) {       
		// タイトル部分をクリック > ヘルプ・ブロックの編集を解除
		clearDisp(false, false, false, true);
	}

	
	/// <summary>
	/// Used as the handler for a yes/no/cancel answer. Cancel stops the chain, and no skips saving
	/// but still runs callback. Yes writes to curFilePath, or asks for a name through saveas when
	/// there is none.
	/// </summary>
	public void save(ENDialogResult result = ENDialogResult.yes, Action callback = null) {
	    if (result == ENDialogResult.cancel) {
	        return;
	    }
	    if (result == ENDialogResult.no) {
			callback?.Invoke();
	        return;
	    }
	    if (string.IsNullOrEmpty(curFilePath)) {
			saveas(callback);
	        return;
	    }
	
	    saveTo(curFilePath, ENRDWRDevice.devFile);
		callback?.Invoke();
	}
	
	/// <summary>
	/// Opens the save dialog with the current file name filled in; callback runs only after the
	/// chosen target has been written.
	/// </summary>
	public void saveas(Action callback = null) {
	    DlgFileList.dlgShow(Path.GetFileNameWithoutExtension(curFilePath), ".blk", ENDlgFileListMode.save, 
			(fileName, dev)=> {saveTo(fileName, dev, callback);});
	}


	/// <summary>
	/// Only a device file keeps its path as curFilePath; other devices clear it, so the next save
	/// asks again.
	/// </summary>
	private void saveTo(string file, ENRDWRDevice dev, Action callback = null) {
		
	    rdwrMain.saveMain(file, dev);
		if (dev == ENRDWRDevice.devFile) {
			curFilePath = file;
		} else {
			curFilePath = "";
		}
		
		setMainCanvTitle();
		
		callback?.Invoke();

	}
	
	
	/// <summary>
	/// Asks only when there are unsaved changes and at least one block exists. Otherwise callback
	/// runs at once; after an answer it runs through save.
	/// </summary>
	public void saveIf(Action callback = null) {
	    if (listBlkUserMng.getChanged() && listBlkUserMng.chkExistBlock()) {
			CommonBlk.subMessageYNC("E3002_SaveOrNot", (result)=>{save(result, callback);});
	    } else {
			callback?.Invoke();
			return;
	    }
	}

	/// <summary>
	/// Clears without prompting, since open has already offered to save. A failed load clears again
	/// so no partial program is left, and the path stays empty. The path and the reset undo history
	/// are set only on success.
	/// </summary>
	public void loadFrom(string file, ENRDWRDevice dev) {

		clearAll(false);
		if (!rdwrMain.loadMain(file, dev)) {
			clearAll(false);  // 途中で失敗した場合はロード対象無しと同じなのでクリア
	        return;
	    }
	    if (dev == ENRDWRDevice.devFile) {
	        curFilePath = file;
	    } else {
			curFilePath = "";
	    }

		setMainCanvTitle();
		listUndo.clearAll();
	}
	
	/// <summary>
	/// Offers to save first, then shows the open dialog in the default data folder.
	/// </summary>
	public void open() {
		saveIf(openCallBack);
	}

	private void openCallBack() {
		DlgFileList.dlgShow(CommonUnity.getDefaultDataPath(), ".blk", ENDlgFileListMode.open, 
					(value, dev)=>{loadFrom(value, dev);});
				
	}
	
	/// <summary>
	/// With saveif true the reset waits for the save prompt; with false it resets at once.
	/// </summary>
	public void clearAll(bool saveif) {
		if (saveif) {
			saveIf(clearAllCallBack);
		} else {
			clearAllCallBack();
		}
	}
	
	/// <summary>
	/// Resets every block manager, restores the register count from Settings.numRegRegu, clears the
	/// run area and the undo history, and forgets the file so the title goes back to its default.
	/// </summary>
	private void clearAllCallBack() {

		listBlkUserMng.clearAll();
		runMain.setNumRegCur(Settings.numRegRegu, false);
		runMain.clearAll(true);
		
		listUndo.clearAll();
		
		curFilePath = "";
		setMainCanvTitle();
	}
	
	/// <summary>
	/// Exit chain: the save prompt, then an OK/Cancel confirmation, then settings are written and
	/// the application quits.
	/// </summary>
	public void exitProgramSaveIf() {
		saveIf(exitProgramQuery);
	}
	
	public void exitProgramQuery() {
		CommonBlk.subMessageOC("T1002_ExitProgramQuery", exitProgramCallBack);
	}
	
	private void exitProgramCallBack() {

		// とりあえずSettingsを保存して終わる
		regMain.writeSettings();
		
		Application.Quit();
	}
	
}
}
