/*
 * Defines the abstract base of every programming block on screen. It builds a block from one
 * shared prefab, finds the block's child controls and keeps the editable values in a single
 * STBlkDispData, which it also displays, saves and loads. createBlk instantiates the prefab and
 * adds the concrete component, whose Awake finds the controls and main. initBlkBase then fills the
 * register combos, lets the derived setControlsVisible choose controls, sizes the block and sets
 * its background; Start later displays the data, registers events and greys the controls. Every
 * edit passes through setBlkDispData, which records an undo unit only for block-panel blocks once
 * showAt has enabled recording. Drag and pointer handlers scroll the palette, drag a new copy onto
 * the current block panel, move a panel block, or open a larger editable view, while runPreProc,
 * run and runPostProc wrap execution of the derived runLogic.
 */
using System;
using Point = System.Drawing.Point;          // Point
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using TMPro;
using ObdeMex;

namespace ProgrammingBlock {
    //-------------------------------------------------
    /// <summary>
    /// ブロックのベースクラス
    /// </summary>
    //-------------------------------------------------
    public abstract class BlkBase : MonoBehaviour,
                                       IBeginDragHandler,   //ドラッグイベント
                                       IDragHandler,
                                       IEndDragHandler {

        /// <summary>
        /// Layout presets that derived classes pass to adjustControlPos. Each member has its own
        /// case there, so only a value outside these members reaches that method's default layout.
        /// </summary>
        public enum ENAdjustControlPos {
            fromUnit,
            selectUp,
            selectOnly,
            selectOnlyNarrow,
            fromLabel,
            iconCenter,
            statusAboveFrom1,
            lblFrom1AboveFrom1
        }

        // 定義：----------------------------------------------

        // 型宣言：--------------------------------------------

        // static変数：----------------------------------------

        //選択変数・レジスタボタンの画像データ
        private static Sprite imageSelVarReg_Var;    // 選択アイコン（変数）
        /// <summary>
        /// Both sprites are static, so every block shares them. createBlk loads each one the first
        /// time any block is created. setSelVarRegImage chooses between them from the fromSel value
        /// of the From row that btnSelVarReg currently serves.
        /// </summary>
        private static Sprite imageSelVarReg_Reg;    // 選択アイコン（レジスタ）


        //クラス変数：----------------------------------------

        // ブロックのデータ
        private STBlkDispData blkDispData = new STBlkDispData(ENSelVarReg.Var);

        // その他
        public long idPanelBlk { get; private set; } = -1;                        //一意なID（UndoのブロックIDに使用。StorageIDではない）
        public ENBlockRunSpeed blockRunSpeed = ENBlockRunSpeed.normal;


        //コントロール
        public Image imgBlkBaseBack;        // ブロックの背景画像
        public Image imgIcon;               // ブロックアイコン
        public Text lblSelect1;
        public Text lblTitle;               // ラベル（タイトル）
        public Dropdown cmbTgt1;            // コンボ（target 上）
        public Dropdown cmbTgt2;            // コンボ（target 下）
        public Dropdown cmbSelect1;
        public Dropdown cmbFromReg1;        // コンボ（source値 上）
        public Dropdown cmbFromReg2;        // コンボ（source値 下）
        /// <summary>
        /// Unlike the other controls, these two inputs are not looked up in the prefab. getControls
        /// creates them in code under imgBlkBaseBack and stores them here.
        /// </summary>
        public InpNumQuavedex txbFromVar1;      // テキスト入力（source値 上）
        public InpNumQuavedex txbFromVar2;      // テキスト入力（source値 下）
        public Text lblFrom1;               // ラベル（source値 上）
        public Text lblFrom2;               // ラベル（source値 下）
        public Text lblFrom1Unit;           // ラベル（source値 上の単位）
        public Text lblFrom2Unit;           // ラベル（source値 下の単位）
        public Button btnSelVarReg;         // ボタン（変数／レジスタ選択）
        public Image imgBreakPoint;         // ブレークポイント
        public Image imgCommentExist;       // コメント有無
        /// <summary>
        /// Active whenever setControlsEnabled is given false, and for any block that is not on a
        /// block panel, covering the input controls. On a block panel it is hidden only while large
        /// edit mode has the controls enabled.
        /// </summary>
        public Image pnlControlDisable;     // ブロック編集操作有効時の disable パネル
        /// <summary>
        /// Hidden by setConrolsVisibleSub, placed by the statusAboveFrom1 layout, and switched on
        /// or off with its text by showRunStatusString.
        /// </summary>
        private Image pnlRunStatus;         // 実行時ステータスパネル
        private Text txtRunStatus;          // 実行時ステータスパネル上のテキスト

        /// <summary>
        /// Fetched in Awake. Gives access to the current block panel, the palette, the undo list,
        /// the run state, the tooltip panel and the toio connection state used throughout the
        /// class.
        /// </summary>
        protected CanvMain main;                       // メイン（static）
        /// <summary>
        /// Set only by createBlk. getBlkPanelType classifies it, and setBlkStatus casts it to
        /// PanelBlks to scroll to a running block.
        /// </summary>
        private PanelBase panel;                       // 親パネル


        /// <summary>
        /// Pointer position at drag start in the MC coordinates returned by convWorldPosToMCPosFLB.
        /// OnDrag measures palette drags against it with a 5-unit threshold.
        /// </summary>
        public Vector2 posBeginDrag = new Vector2(0, 0);

        //ドラッグ用変数
        public bool flgLargeEditMode;         // ブロックを大きく編集モードフラグ
        //パレットブロック用ドラッグ
        private System.Drawing.Point meshPos; // ブロックパネル上のメッシュ位置

        /// <summary>
        /// isPanelBlks and isPanelPalet ask this list where the block lives, and both answer false
        /// while it is null. Most pointer, drag and display paths branch on those two answers.
        /// </summary>
        protected ListBlocks listBlocks = null;              // ブロックパネル（定義データ）or パレット（このブロック）
        private System.Drawing.Size origSize = new System.Drawing.Size();
        /// <summary>
        /// Set by createBlk and copied onto the palette drag copy in OnBeginDrag. User blocks
        /// (BlkUser) use it for their tooltip text, the ID written by save, and editStart on double
        /// click.
        /// </summary>
        protected BlkUserMng blkUserMng;
        /// <summary>
        /// Written only by setBlkStatus, which also chooses the background sprite from it.
        /// </summary>
        private ENBlkStatus blkStatus;
        /// <summary>
        /// Set in initBlkBase only for blocks on a block panel. getPanelBlks returns the current
        /// main panel while it is null, but setLargeEditMode reads it directly when returning the
        /// block to its panel.
        /// </summary>
        private PanelBlks panelBlks = null;           // 編集ブロックを入力する場合の親パネル（null のときはメイン編集パネル）

        public TimeSpan elapsedTime = new TimeSpan(0);      // 動作中の総実行時間（実行スレッドからのみアクセスすること）

        /// <summary>
        /// Record which optional controls the derived class asked setConrolsVisibleSub to show.
        /// setVisibleFromSel and getUsedRegMax consult them, so hidden From rows are neither
        /// re-shown nor counted.
        /// </summary>
        private bool flgControlVisibleTgt1 = false;
        private bool flgControlVisibleTgt2 = false;
        private bool flgControlVisibleFrom1 = false;
        private bool flgControlVisibleFrom2 = false;
        private bool flgControlVisibleSelect = false;
        /// <summary>
        /// Stays false during construction and load, so setBlkDispData records no undo units then.
        /// showAt turns it on, after which edits to a block-panel block become undoable.
        /// </summary>
        private bool flgUndoBlkDispOn = false;
        /// <summary>
        /// Null until a derived class calls initCmbSelect. showBlkBaseData skips the select combo
        /// while it is null.
        /// </summary>
        private CmbSelectList cmbSelectList = null;

        // ブレークポイント
        private bool flgBreakPoint = false;

        /// <summary>
        /// Which From row, 1 or 2, the shared Var/Reg button currently serves. eventGOSelect sets
        /// it; the click handler and setSelVarRegImage treat any value other than 1 as row 2.
        /// </summary>
        private int curSelVarRegFrom = 1;

        // バー用動作
        public BlkBase draggingCopyFromPalet = null;
        /// <summary>
        /// True from an OnBeginDrag classified as vertical palette scrolling until the matching
        /// OnEndDrag. While it is set, OnDrag only scrolls the palette and no block copy exists.
        /// </summary>
        private bool flgPaletScroll = false;
        /// <summary>
        /// Normalized scroll position captured at drag start. OnDrag recomputes the scroll from the
        /// total pointer travel since the press rather than adding per-frame deltas.
        /// </summary>
        private float paletScrollStartVerticalPosY;

        /// <summary>
        /// A swipe counts as vertical when its horizontal part is at most 0.3 of its length. For
        /// example, a move of (3, 10) has length about 10.44 and a limit of about 3.13, so it
        /// scrolls; a move of (5, 10) has a limit of about 3.35, so it starts a block drag.
        /// </summary>
        private const float CPaletScroll_ThresHoldRatio = 0.3f;
        /// <summary>
        /// Set the first time a palette drag copy enters the current block panel. From then on the
        /// copy is parented to that panel, auto-scroll and target mesh are shown, and OnEndDrag
        /// drops it; OnBeginDrag and OnEndDrag reset it.
        /// </summary>
        private bool flgOnceInside = false;

        /// <summary>
        /// Offset of the pointer from the block's top-left corner in MC coordinates, set in
        /// OnBeginDrag. For palette drags it is rescaled to panel block size, so the copy keeps the
        /// same grab point.
        /// </summary>
        public Vector2 dragPosInBlk;

        // 抽象メソッド：--------------------------------------
        protected abstract void setControlsVisible();
        /// <summary>
        /// Derived classes supply both members. setControlsVisible is called from initBlkBase
        /// before sizing. runLogic performs the block and returns the block that run hands back to
        /// its caller.
        /// </summary>
        protected abstract BlkBase runLogic(RunMain runMain, RunCtrl ctrl);


        // static メソッド：-----------------------------------

        //-------------------------------------------------
        /// <summary>
        /// ブロックの生成(new を使って生成すると group が異なるので、 create<> を使用すること)
        /// </summary>
        //-------------------------------------------------
        public static T createBlk<T>(PanelBase panel, ListBlocks list, BlkUserMng mng) where T : BlkBase {
            // メソッド詳細は、create<>メソッド参照

            //変数/レジスタボタンの画像を取得
            if (imageSelVarReg_Reg == null) {
                // The sprites are loaded on the first creation of any block and then kept for all
                // later blocks.
                imageSelVarReg_Reg = CommonSub.getResourceImage("IconSelVarRegDown");
            }

            if (imageSelVarReg_Var == null) {
                imageSelVarReg_Var = CommonSub.getResourceImage("IconSelVarRegUp");
            }

            // Instantiates the shared BlkBase prefab under the panel's content, passing null as
            // the parent when panel is null, names it after T, and adds T. When the object is
            // active, Unity runs T's Awake inside AddComponent, so main and the controls exist
            // before initBlkBase uses them.
            T ret = CommonUnity.createPrefab("BlkBase", panel?.goContent.transform, typeof(T).Name).AddComponent<T>();
            ret.panel = panel;
            ret.blkUserMng = mng;
            ret.getBlkPanelType();

            // Must come after the field assignments above: initBlkBase decides panel membership
            // from the list, fills the combos, lets the subclass choose controls and sizes the
            // block.
            ret.initBlkBase(panel, list);
            return ret;
        }

        //メソッド：------------------------------------------

        //-------------------------------------------------
        /// <summary>
        /// Awake時に自動実行
        /// </summary>
        //-------------------------------------------------
        protected virtual void Awake() {
            // main is fetched first. getControls then finds the child controls by name, so the
            // prefab must contain them before any other method touches them.
            main = CanvMain.getCanvMain();
            getControls();
        }

        //-------------------------------------------------
        /// <summary>
        /// Start時に自動実行
        /// </summary>
        //-------------------------------------------------
        protected virtual void Start() {
            // Start runs after createBlk has returned, so showBlkBaseData shows data set during
            // construction or load. The listeners are registered once, and the controls start
            // greyed and covered until large edit mode enables them.
            CommonBlk.initControlsCommon(gameObject);
            showBlkBaseData();
            setEvents();
            setControlsEnabled(false);
        }

        private void Update() {
        }

        // 標準メソッド：-------------------------------------

        //-------------------------------------------------
        /// <summary>
        /// 各コントロールの取得(子クラスで getControls2() を実装すること)
        /// </summary>
        //-------------------------------------------------
        private void getControls() {
            // Each control is found by GameObject name among this block's descendants, so the
            // names here must match the prefab.
            imgBlkBaseBack = CommonUnity.getCompDecendant<Image>(gameObject, "imgBlkBaseBack");
            imgIcon = CommonUnity.getCompDecendant<Image>(gameObject, "imgIcon");
            lblSelect1 = CommonUnity.getCompDecendant<Text>(gameObject, "lblSelect1");
            lblTitle = CommonUnity.getCompDecendant<Text>(gameObject, "lblTitle");
            cmbTgt1 = CommonUnity.getCompDecendant<Dropdown>(gameObject, "cmbTgt1");
            cmbTgt2 = CommonUnity.getCompDecendant<Dropdown>(gameObject, "cmbTgt2");
            cmbSelect1 = CommonUnity.getCompDecendant<Dropdown>(gameObject, "cmbSelect1");
            cmbFromReg1 = CommonUnity.getCompDecendant<Dropdown>(gameObject, "cmbFromReg1");
            cmbFromReg2 = CommonUnity.getCompDecendant<Dropdown>(gameObject, "cmbFromReg2");
            lblFrom1 = CommonUnity.getCompDecendant<Text>(gameObject, "lblFrom1");
            lblFrom2 = CommonUnity.getCompDecendant<Text>(gameObject, "lblFrom2");
            lblFrom1Unit = CommonUnity.getCompDecendant<Text>(gameObject, "lblFrom1Unit");
            lblFrom2Unit = CommonUnity.getCompDecendant<Text>(gameObject, "lblFrom2Unit");
            btnSelVarReg = CommonUnity.getCompDecendant<Button>(gameObject, "btnSelVarReg");

            imgBreakPoint = CommonUnity.getCompDecendant<Image>(gameObject, "imgBreakPoint");
            imgCommentExist = CommonUnity.getCompDecendant<Image>(gameObject, "imgCommentExist");

            pnlControlDisable = CommonUnity.getCompDecendant<Image>(gameObject, "pnlControlDisable");
            pnlRunStatus = CommonUnity.getCompDecendant<Image>(gameObject, "pnlRunStatus");
            txtRunStatus = CommonUnity.getCompDecendant<Text>(gameObject, "txtRunStatus");

            // Created in code under imgBlkBaseBack, which must already be found above. Both inputs
            // are 140x42 and sit at x 40, at y -100 and y -144, 44 units apart;
            // setConrolsVisibleSub and adjustControlPos later move and resize them.
            txbFromVar1 = InpNumQuavedex.createInpNumQuavedex(imgBlkBaseBack.transform, "txbFromVar1", this, new Vector2(40, -100), new Vector2(140, 42), false);
            txbFromVar2 = InpNumQuavedex.createInpNumQuavedex(imgBlkBaseBack.transform, "txbFromVar2", this, new Vector2(40, -144), new Vector2(140, 42), false);
        }

        //-------------------------------------------------
        /// <summary>
        /// 変数、コンボボックスのデータの表示
        /// </summary>
        //-------------------------------------------------
        public void showBlkBaseData() {

            // コンボボックスの表示
            cmbTgt1.SetValueWithoutNotify(blkDispData.tgt1);
            // The WithoutNotify setters keep onValueChanged from firing. Redisplaying data
            // therefore neither writes back into blkDispData, nor records undo, nor marks the
            // program changed.
            cmbTgt2.SetValueWithoutNotify(blkDispData.tgt2);
            // cmbSelect1 holds a list index, while blkDispData keeps the universal string. The
            // index is looked up through cmbSelectList, which stays null until initCmbSelect runs.
            if (cmbSelectList != null) {
                cmbSelect1.SetValueWithoutNotify(cmbSelectList.getIxFromUniv(blkDispData.selectUniv));
            }
            txbFromVar1.SetTextWithoutNotify( blkDispData.fromVar1);
            cmbFromReg1.SetValueWithoutNotify(blkDispData.fromReg1);
            txbFromVar2.SetTextWithoutNotify(blkDispData.fromVar2);
            cmbFromReg2.SetValueWithoutNotify(blkDispData.fromReg2);
            // After refilling the values, the Var or Reg control of each shown From row is
            // switched to match fromSel.
            setVisibleFromSel();
        }

        /// <summary>
        /// For each From row the block shows, makes exactly one of the register dropdown and the
        /// variable input active, according to fromSel. Rows the block hides are left untouched, so
        /// they stay hidden.
        /// </summary>
        private void setVisibleFromSel() {
            if (flgControlVisibleFrom1) {
                CommonUnity.setCompActive(cmbFromReg1, blkDispData.fromSel1 == ENSelVarReg.Reg);
                CommonUnity.setCompActive(txbFromVar1, blkDispData.fromSel1 == ENSelVarReg.Var);
            }

            if (flgControlVisibleFrom2) {
                CommonUnity.setCompActive(cmbFromReg2, blkDispData.fromSel2 == ENSelVarReg.Reg);
                CommonUnity.setCompActive(txbFromVar2, blkDispData.fromSel2 == ENSelVarReg.Var);
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックの大きさ（オリジナル＝基準）を取得
        /// </summary>
        //-------------------------------------------------
        public static Vector2 getBlkSizeOriginal() {
            // Controls are laid out against this fixed reference size. The on-screen size comes
            // from getBlkSizeScaled, applied in setBlkSize.
            return Settings.CBlkSizeOriginal;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックの大きさをメッシュサイズに合わせた倍率で取得
        /// </summary>
        //-------------------------------------------------
        public static Vector2 getBlkSizeScaled(bool flgPalet) {
            if (flgPalet) {
                return getBlkSizePalet();
            } else {
                // A panel block fills one mesh cell minus the grid line width. For example, a
                // 100x100 mesh with a 2-unit line gives a 98x98 block.
                return Settings.meshSize - new Vector2(Settings.CMeshLineWidth, Settings.CMeshLineWidth);
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックの大きさをメッシュサイズに合わせた倍率で取得
        ///   やや特殊。初級者モードで通常より大きくしたパレットブロックの大きさを取得
        /// </summary>
        //-------------------------------------------------
        public static Vector2 getBlkSizePalet() {
            // Only novice users get enlarged palette blocks; every other user level uses the
            // configured palette size unchanged.
            if (Settings.userLevel != Settings.CUserLevel_Novice) {
                return Settings.paletBlkSize;
            }
            
            // 初級者
            switch (Settings.paletBlkSize.x) {
                // For novices each known size steps up one size (XS to S, S to M, M to L, L to XL)
                // as a square. XL and any other value are returned unchanged.
                case Settings.CMeshSizeXS:
                    return new Vector2(Settings.CMeshSizeS, Settings.CMeshSizeS);
                case Settings.CMeshSizeS:
                    return new Vector2(Settings.CMeshSizeM, Settings.CMeshSizeM);
                case Settings.CMeshSizeM:
                    return new Vector2(Settings.CMeshSizeL, Settings.CMeshSizeL);
                case Settings.CMeshSizeL:
                    return new Vector2(Settings.CMeshSizeXL, Settings.CMeshSizeXL);
                default:
                    return Settings.paletBlkSize;
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// オリジナルサイズの倍率を取得
        /// </summary>
        //-------------------------------------------------
        public static Vector2 getBlkSizeScaledFactor(bool flgPalet) {
            Vector2 blkSizeOrg = getBlkSizeOriginal();
            Vector2 blkSize = getBlkSizeScaled(flgPalet);
            // Per-axis ratio of the scaled size to the reference size. For example, a 200x200
            // reference and a 98x98 scaled size give 0.49 on each axis; the reference size must
            // not be zero.
            return new Vector2(blkSize.x/blkSizeOrg.x, blkSize.y/blkSizeOrg.y);
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックタイプの取得
        /// </summary>
        //-------------------------------------------------
        public ENBlkPanelType getBlkPanelType() {
            // Classification uses the exact runtime type name. A null panel, a subclass of
            // PanelBlks or PanelPalet, or any other panel type all give other.
            if (panel == null) {
                return ENBlkPanelType.other;

            } else if (panel.GetType().Name == typeof(PanelBlks).Name) {
                return ENBlkPanelType.blks;

            } else if (panel.GetType().Name == typeof(PanelPalet).Name) {
                return ENBlkPanelType.palet;

            } else {
                return ENBlkPanelType.other;
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック選択
        /// </summary>
        //-------------------------------------------------
        public bool isFocused() {
            // True when the object the EventSystem has selected is this block or lies under it,
            // with this block as the nearest BlkBase. Nothing selected gives false.
            GameObject curGO = EventSystem.current.currentSelectedGameObject;
            return checkIncludeGO(curGO);
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックを取得
        /// </summary>
        //-------------------------------------------------
        public static BlkBase getBlkFromGO(GameObject go) {
            // Finds the nearest BlkBase on go or its ancestors; a null go gives null through the
            // ?. operator. The block is returned only when it is on a block panel, so palette
            // blocks and blocks without a list give null.
            BlkBase blk = go?.transform.GetComponentInParent<BlkBase>();

            if (blk != null && blk.isPanelBlks()) { 
                return blk;
            }
            return null;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックかどうかを判定
        /// </summary>
        //-------------------------------------------------
        private bool checkIncludeGO(GameObject go) {
            if (go == null) {
                return false;
            }

            // The nearest BlkBase on go or its ancestors must be this very block; a match on any
            // other block gives false.
            BlkBase blk = go.GetComponentInParent<BlkBase>();
            if (blk != null) {
                if (blk == this) {
                    return true;
                }
            }
            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック実行よる完了待機が必要かどうかを判定（標準）
        /// </summary>
        //-------------------------------------------------
        public virtual bool isWaitToFinishBlk() {
            // Default for blocks that finish at once. Blocks whose work must complete before the
            // next block starts override this to return true.
            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// 一連で実行する際のブロック間に、標準より長い待機が必要かどうかを判定（標準）
        /// </summary>
        //-------------------------------------------------
        public bool isNeedInterval(bool isNeedFixedInterval=false) {
            // 判定内容：
            //  １：完了待機系でない、かつ、toio系でないブロック
            //  なお、メソッドでオーバーライドするのは、完了待機系ブロック

            // 完了待機系ブロック（専用メソッドがオーバーライドされている場合）
            if (isWaitToFinishBlk() && !isNeedFixedInterval) {
                // isNeedFixedInterval true stops a wait-to-finish block from qualifying on that
                // ground alone. For example, a non-toio block that waits gives true with the
                // default argument but false with true.
                return true;
            }

            // toio系ブロック
            if (isToioBlk()) {
                // Every BlkToioBase subclass needs the interval, whatever the argument.
                return true;
            }

            // interval不要
            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// テキストブロックかどうかを判定
        /// </summary>
        //-------------------------------------------------
        public bool isTxtBlk() {

            // IsSubclassOf is strict, so BlkTxtBase itself and unrelated types give false; only
            // types derived from it count.
            if (GetType().IsSubclassOf(typeof(BlkTxtBase))) {
                return true;
            }
            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// toioブロックかどうかを判定
        /// </summary>
        //-------------------------------------------------
        public bool isToioBlk() {

            // Same strict subclass test against BlkToioBase. isNeedInterval and runPreProc rely on
            // it to single out these blocks.
            if (GetType().IsSubclassOf(typeof(BlkToioBase))) {
                return true;
            }
            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// toioマットブロックかどうかを判定
        /// </summary>
        //-------------------------------------------------
        public bool isToioMattBlk() {
            // Same strict subclass test against BlkToioMattBase.
            if (GetType().IsSubclassOf(typeof(BlkToioMattBase))) {
                return true;
            }

            return false;
        }

        //-------------------------------------------------
        /// <summary>
        /// このブロックでウエイトすべき時間を取得（主に、モーター動作時間、ウエイトブロック等）
        /// </summary>
        //-------------------------------------------------
        public virtual float getTimeToWait(RunMain runMain, bool notMinus) {
            //標準：0（なし）
            return 0.0f;
        }

        //-------------------------------------------------
        /// <summary>
        /// Raycastの結果からブロックを取得（親コントロールがBlkBaseかどうか）
        /// </summary>
        //-------------------------------------------------
        public static BlkBase checkRaycastResult(GameObject go) {
            // Only the direct parent of go is checked, not go itself or any higher ancestor. A hit
            // on a control nested two levels inside a block therefore gives null, and go must not
            // be null.
            Transform trf = go.transform.parent;

            if (trf != null) {
                // 親のコントロールが BlkBase かどうかを調べる
                BlkBase blk = trf.GetComponent<BlkBase>();
                if (blk != null) {
                    return blk;
                }
            }

            return null;
        }


        //------------------------------------------------------------------------

        #region イベント処理（標準部分。色々イベント登録するため、固有部分は個別に登録するが、  登録は setEvents()で行うこと）

        //-------------------------------------------------
        /// <summary>
        /// イベント定義の登録
        /// </summary>
        //-------------------------------------------------
        private void setEvents() {
            // Edit listeners are attached only when the block is on a block panel at Start, so
            // control changes on palette blocks never reach blkDispData through them.
            if (isPanelBlks()) {
                CommonUnity.addEventTrigger(btnSelVarReg.gameObject, EventTriggerType.PointerClick, eventBtnSelVarReg_Click, false);

                cmbTgt1.onValueChanged.AddListener(eventCmbTgt1_OnValueChanged);
                cmbTgt2.onValueChanged.AddListener(eventCmbTgt2_OnValueChanged);
                cmbFromReg1.onValueChanged.AddListener(eventCmbFromReg1_OnValueChanged);
                cmbFromReg2.onValueChanged.AddListener(eventCmbFromReg2_OnValueChanged);
                cmbSelect1.onValueChanged.AddListener(eventCmbSelect1_OnValueChanged);
                txbFromVar1.setValueChangedCallback(eventtxbFromVar1_OnValueChanged);
                txbFromVar2.setValueChangedCallback(eventtxbFromVar2_OnValueChanged);
            }
            // Pointer down and up are registered for every block, because they drive selection,
            // tooltips and double clicks on both the palette and the panel.
            CommonUnity.addEventTrigger(this.gameObject, EventTriggerType.PointerDown, eventBlk_OnPointerDown, false);
            CommonUnity.addEventTrigger(this.gameObject, EventTriggerType.PointerUp, eventBlk_OnPointerUp, false);
        }


        //-------------------------------------------------
        /// <summary>
        /// 変数／レジスタ選択ボタンの画像設定
        /// </summary>
        //-------------------------------------------------
        private void setSelVarRegImage() {
            // Shows the Var sprite when the row the button serves uses a variable, and the Reg
            // sprite otherwise. Row 1 is used when curSelVarRegFrom is 1, row 2 for any other
            // value.
            if (curSelVarRegFrom == 1) {
                if (blkDispData.fromSel1 == ENSelVarReg.Var) {
                    CommonUnity.setButtonImage(btnSelVarReg, imageSelVarReg_Var);
                } else {
                    CommonUnity.setButtonImage(btnSelVarReg, imageSelVarReg_Reg);
                }

            } else {
                if (blkDispData.fromSel2 == ENSelVarReg.Var) {
                    CommonUnity.setButtonImage(btnSelVarReg, imageSelVarReg_Var);
                } else {
                    CommonUnity.setButtonImage(btnSelVarReg, imageSelVarReg_Reg);
                }
            }
        }

        #endregion


        //------------------------------------------------------------------------

        #region ドラッグ処理（標準部分。固有部分は個別に実装）

        //-------------------------------------------------
        /// <summary>
        /// ドラッグ中かどうかのステータス
        /// </summary>
        //-------------------------------------------------
        public ENBlkDragStatus blkDragStatus { get; set; }

        //-------------------------------------------------
        /// <summary>
        /// ドロップ先の親を記録するトランスフォーム（ドラッグ中に一時的に記録する）
        /// </summary>
        //-------------------------------------------------
        public Transform dropParentTransform { get; set; }

        //-------------------------------------------------
        // IBeginDragHandler OnBeginDrag を実装
        /// <summary>
        /// ドラッグ開始
        /// </summary>
        //-------------------------------------------------
        public void OnBeginDrag(PointerEventData data) {

            // パレット：縦スクロールの場合
            if (isPanelPalet() && checkBeginDragScrollPalet(data)) {
                // A vertical palette swipe becomes scrolling, and no block copy is made. The start
                // position is stored because OnDrag sets the scroll from the total travel since
                // the press.
                flgPaletScroll = true;
                paletScrollStartVerticalPosY = getPanelPalet().GetComponent<ScrollRect>().verticalNormalizedPosition;
                return;
            }

            // All drag math below works in MC coordinates, so the pointer is converted once here
            // and stored for the distance check in OnDrag.
            Vector2 posBegin = CommonBlk.convWorldPosToMCPosFLB(data.position);
            posBeginDrag = posBegin;

            // マウスの場所はブロック内の何処か？
            flgOnceInside = false;
            // Distance from the block's transform position to the pointer. setBlkSize puts the
            // pivot at the top-left, so this is the grab point relative to the top-left corner.
            dragPosInBlk = posBegin - CommonBlk.convWorldPosToMCPosFLB(transform.position);

            // パレット
            if (isPanelPalet()) {
                // Palette drag: the tooltip is hidden, and a new block of the same type is made to
                // follow the pointer while the palette block stays in place.
                hideBlkToolTip();
                blkDragStatus = ENBlkDragStatus.beginDrag;

                // ドラッグ開始前となるので、必ずオリジナルサイズ
                draggingCopyFromPalet = BlkTypeUtil.newBlock(name, null, null, null);
                // The copy is made from the GameObject name, which createBlk set to the block's
                // type name. It takes this block's user manager.
                draggingCopyFromPalet.blkUserMng = blkUserMng;
                draggingCopyFromPalet.setBlkSize();
                // The grab offset was measured on the palette-sized block and is rescaled by panel
                // size over palette size for the panel-sized copy. For example, an offset of (30,
                // -30) on a 120-unit palette block becomes (24, -24) for a 96-unit panel block.
                dragPosInBlk = dragPosInBlk * getBlkSizeScaled(false) / getBlkSizeScaled(true);

                // The copy ignores raycasts, so pointer hits during the drag reach what lies
                // beneath it.
                draggingCopyFromPalet.GetComponent<CanvasGroup>().blocksRaycasts = false;

                // 主のブロックを選択にしておく
                getPanelPalet().setBlkSelected(this);
            }

            // ブロック（編集中）
            if (isPanelBlks() && !getLargeEditMode()) {

                // ドラッグ開始前となるので、必ずオリジナルサイズ
                getPanelBlks().setLargeEditModeAllOff();
                // A panel block in large edit mode is not dragged. Otherwise, every enlarged block
                // on the panel is shrunk first, raycasts on this block are turned off until
                // OnEndDrag, and the panel takes over the move from posBegin.
                blkDragStatus = ENBlkDragStatus.beginDrag;

                // ドラッグ中に影響を及ぼさないようにする
                GetComponent<CanvasGroup>().blocksRaycasts = false;

                // ドラッグ開始
                getPanelBlks().startBlkDragging(this, posBegin);
            }
            return;
        }


        //-------------------------------------------------
        /// <summary>
        /// OnBeginDragでswipe条件を満たしているか
        /// </summary>
        //-------------------------------------------------
        private bool checkBeginDragScrollPalet(PointerEventData data) {
            // Only palette blocks can start a scroll.
            if (!isPanelPalet()) {
                return false;
            }

            // 上下方向のスワイプで、その方向が左右より大きいか？
            Vector2 diff = data.position - data.pressPosition;
            // diff is the whole movement from the press to the first drag event, tested against
            // the 0.3 ratio in CPaletScroll_ThresHoldRatio.
            if (Mathf.Abs(diff.x) > diff.magnitude * CPaletScroll_ThresHoldRatio) {
                return false;
            }

            // 縦スクロール可能な状態か？
            if (getPanelPalet().getScrollHeight() <= 0.01f) {
                // Content that cannot scroll (scroll height of 0.01 or less) never counts as a
                // scroll, so the drag starts a block copy instead.
                return false;
            }

            float nowVNormPos = getPanelPalet().GetComponent<ScrollRect>().verticalNormalizedPosition;
            // A swipe toward the end the list already rests at has nothing to scroll. An upward
            // move at a position below 0.001, or a downward move above 0.999, falls through to
            // block dragging.
            if (diff.y > 0f) {
                if (nowVNormPos < 0.001f) {
                    return false;
                }
            } else {
                if (nowVNormPos > 0.999f) {
                    return false;
                }
            }

            return true;
        }

        //-------------------------------------------------
        // IDragHandler OnDrag を実装
        /// <summary>
        /// ドラッグ
        /// </summary>
        //-------------------------------------------------
        public void OnDrag(PointerEventData data) {

            // パレット：縦スクロールの場合
            if (flgPaletScroll) {
                Vector2 curMCPos = CommonBlk.convWorldPosToMCPosFLB(data.position);
                Vector2 firstMCPos = CommonBlk.convWorldPosToMCPosFLB(data.pressPosition);
                float diffY = curMCPos.y - firstMCPos.y;
                // New position = start position minus vertical pointer travel divided by the
                // scroll height. For example, a start of 0.5, travel of 50 and height of 200 give
                // 0.25.
                float calcVNormPos = paletScrollStartVerticalPosY - diffY / getPanelPalet().getScrollHeight();
                // Clamped to 0..1 so dragging past either end stops at that end.
                calcVNormPos = Mathf.Min(1f, Mathf.Max(0f, calcVNormPos));

                getPanelPalet().GetComponent<ScrollRect>().verticalNormalizedPosition = calcVNormPos;
                return;
            }
            
            // ブロック移動
            if (blkDragStatus == ENBlkDragStatus.none) {
                // A status of none means no block drag is active, so movement is ignored.
                return;
            }

            Vector2 mcPos = CommonBlk.convWorldPosToMCPosFLB(data.position);

            // パレットの場合
            if (isPanelPalet()) {
                // Enlarged blocks on the current panel are shrunk on every palette drag move.
                main.getCurPanelBlks().setLargeEditModeAllOff();

                // Moving more than 5 MC units from the press turns the drag into a real drag and
                // closes the palette. Every later move past the threshold asks again.
                if (Vector2.Distance(posBeginDrag, mcPos) > 5) {
                    blkDragStatus = ENBlkDragStatus.dragging;
                    getPanelPalet().closePalet();
                }
                // The copy follows the pointer, placed so the original grab offset stays under it.
                draggingCopyFromPalet.transform.position = CommonBlk.convMCPosFLBToWorldPos(mcPos - dragPosInBlk);
                
                // Auto-scroll and the drop-target mesh start only after the copy has entered the
                // panel once, and continue even if it later leaves.
                if (flgOnceInside) {
                    // 編集パネルのスクロールとドロップ先メッシュの表示
                    main.getCurPanelBlks().scrollSlowByPos(mcPos);
                    main.getCurPanelBlks().draggingTargetMeshDisp(draggingCopyFromPalet);
                }

                // 入っていない→入った
                if (flgOnceInside == false) {
                    // Entry is tested in screen space against the current block panel's rectangle.
                    // getPanelBlks returns that same panel here, because panelBlks is set only for
                    // block-panel blocks. Reparenting keeps the world position, so the copy does
                    // not jump.
                    if (RectTransformUtility.RectangleContainsScreenPoint(main.getCurPanelBlks().GetComponent<RectTransform>(), data.position)) {
                        flgOnceInside = true;
                        draggingCopyFromPalet.transform.SetParent(getPanelBlks().goContent.transform, true);
                    }
                }
            }

            // ブロックパネルの場合
            if (isPanelBlks()) {
                // Block panel: each move is passed on to the panel, which shows the block at the
                // pointer.
                blkDragStatus = ENBlkDragStatus.dragging;
                getPanelBlks().showBlkDragging(mcPos);
            }
            return;
        }

        //--------------------------------------------------------------------
        /// <summary>
        ///  ドラッグ中のブロックの中心位置を返す（World座標→MC座標変換後）
        /// </summary>
        //--------------------------------------------------------------------
        public Vector2 getDragBlkCenterMCScale(Vector2 posWorldMCScale) {
            // Subtracting the grab offset gives where the block's top-left would be with the
            // pointer at posWorldMCScale.
            Vector2 posLT = posWorldMCScale - dragPosInBlk;
            return convBlkLTtoCenter(posLT);
        }

        //--------------------------------------------------------------------
        /// <summary>
        ///  ブロック中心位置を返す（位置→中心位置）
        /// </summary>
        //--------------------------------------------------------------------
        public Vector2 convBlkLTtoCenter(Vector2 posLT) {
            // In these coordinates y grows upward, so the center is half a width right of and half
            // a height below the top-left. For example, a top-left of (100, 300) with a 98x98
            // block gives (149, 251); palette-sized blocks use the palette size.
            posLT.x += BlkBase.getBlkSizeScaled(isPanelPalet()).x / 2;
            posLT.y -= BlkBase.getBlkSizeScaled(isPanelPalet()).y / 2;
            return posLT;
        }


        //-------------------------------------------------
        // IEndDragHandler OnEndDrag を実装
        /// <summary>
        /// ドラッグ終了
        /// </summary>
        //-------------------------------------------------
        public void OnEndDrag(PointerEventData data) {

            // パレット：縦スクロールの場合
            if (flgPaletScroll) {
                // Ends a palette scroll without touching block drag state.
                flgPaletScroll = false;
                return;
            }

            // ブロック移動
            if (blkDragStatus == ENBlkDragStatus.none) {
                // No block drag is active, so there is nothing to drop or move.
                return;
            }

            var mcPos = CommonBlk.convWorldPosToMCPosFLB(data.position);

            // パレットの場合
            if (isPanelPalet()) {
                // A copy that never entered the panel is discarded; otherwise the panel builds a
                // block from it first. The copy is destroyed and the target mesh cleared in both
                // cases.
                if (flgOnceInside) {
                    main.getCurPanelBlks().OnEndDrag_DropFromPalet(draggingCopyFromPalet);
                }

                // ドラッグ中ブロック削除
                Destroy(draggingCopyFromPalet.gameObject);

                // ターゲットメッシュ削除
                main.getCurPanelBlks().clearTargetMesh();
            }

            // ブロックパネルの場合
            if (isPanelBlks()) {
                // The panel places the dragged block at the drop point. Raycasts switched off in
                // OnBeginDrag are then turned back on.
                getPanelBlks().moveBlkDragging(mcPos);

                // ドラッグ終了したので元に戻す
                GetComponent<CanvasGroup>().blocksRaycasts = true;
            }

            // Clearing the copy, status and entry flag lets the next drag start from a clean
            // state.
            draggingCopyFromPalet = null;
            blkDragStatus = ENBlkDragStatus.none;
            flgOnceInside = false;
            return;
        }
        #endregion


        //------------------------------------------------------------------------

        #region 変数／状態

        //=========================
        // その他

        //-------------------------------------------------
        /// <summary>
        /// ブロックリストの設定
        /// </summary>
        //-------------------------------------------------
        public void initBlkBase(PanelBase panel, ListBlocks list) {
            // listBlocks is set first because isPanelBlks reads it. Then the register combos are
            // filled, the derived class chooses its controls, the block is sized, which runs
            // adjustControlPosAll, and finally the not-running background is applied.
            setListBlocks(list);

            if (isPanelBlks()) {
                // Only block-panel blocks keep their panel. Others leave panelBlks null, so
                // getPanelBlks returns the current main panel for them.
                panelBlks = (PanelBlks)panel;
            }

            setCmbNumReg();

            setControlsVisible();
            setBlkSize();

            setBlkStatus(ENBlkStatusSetting.notRunning);
        }


        //-------------------------------------------------
        /// <summary>
        /// 編集パネルを取得（パレットでない場合で null の場合は、メインの編集ブロックパネル）
        /// </summary>
        //-------------------------------------------------
        private PanelBlks getPanelBlks() {
            if (panelBlks == null) {
                return main.getCurPanelBlks();
            }
            return panelBlks;
        }

        //-------------------------------------------------
        /// <summary>
        /// 親パレットを取得
        /// </summary>
        //-------------------------------------------------
        private PanelPalet getPanelPalet() {
            // The palette is always taken from main, never from the panel field.
            return main.panelPalet;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックをパネルに表示開始（ブロックの新規追加で使用）
        /// </summary>
        //-------------------------------------------------
        public void showAt(Point meshPos) {
            // Used for new blocks and at the end of load. It shows the data, places and sizes the
            // block on its mesh cell with a panel refresh, and only then turns undo recording on,
            // so setup writes are not undoable.
            showBlkBaseData();
            setMeshPosSize(meshPos, true, false);
            flgUndoBlkDispOn = true;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックをパネルに表示開始（Undo時に使用。ブロック未登録なのでPanelBlkの処理なし）
        /// </summary>
        //-------------------------------------------------
        public void showAtLocation(Vector2 pos) {
            // Restores a block at a raw local position, with no mesh placement or panel refresh.
            // flgUndoBlkDispOn is left as it is.
            showBlkBaseData();
            this.transform.localPosition = pos;
        }
        //-------------------------------------------------
        /// <summary>
        /// ブロックのIDを登録（メインブロック登録時）
        /// </summary>
        //-------------------------------------------------
        public void setIDPanelBlk(long id) {
            idPanelBlk = id;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックリストを登録
        /// </summary>
        //-------------------------------------------------
        public void setListBlocks(ListBlocks list) {
            listBlocks = list;
        }

        //-------------------------------------------------
        /// <summary>
        /// Changedを設定
        /// </summary>
        //-------------------------------------------------
        private void setChanged() {
            ((ListBlocksMain)listBlocks).getBlkUserMng().setChanged();
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロックのメッシュ位置を取得
        /// </summary>
        //-------------------------------------------------
        public Point getMeshPos() {
            return meshPos;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのメッシュ位置を登録
        /// </summary>
        //-------------------------------------------------
        public void setMeshPos(Point pos) {
            meshPos = pos;
        }

        //---------------------------------------------------------
        /// <summary>
        /// ブロックの場所とサイズを設定
        /// </summary>
        //---------------------------------------------------------
        public void setMeshPosSize(Point pos, bool setSize = true, bool flgIfMultiple = false) {
            // Stores the cell first, because setMeshSize reads it back through getMeshPos to
            // compute the local position.
            setMeshPos(pos);
            setMeshSize(setSize, flgIfMultiple);
        }

        //---------------------------------------------------------
        /// <summary>
        /// ブロックのサイズを設定
        /// </summary>
        //---------------------------------------------------------
        public void setMeshSize(bool setSize, bool flgIfMultiple) {
            // サイズ設定
            if (setSize) {
                // Optional resize to the panel or palette size before positioning.
                setBlkSize();
            }

            // サイズ設定後に実施
            transform.localPosition = getPanelBlks().getBlkPosByMeshPos(getMeshPos());

            // 複数ブロックを設定する場合は、ここではしない
            if (!flgIfMultiple) {
                // setMeshPosSize defaults flgIfMultiple to false, so single placements refresh the
                // panel each time. With true, the refresh is left to the caller once all blocks
                // are placed.
                getPanelBlks().setAfterBlkPosChange();
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのサイズを設定
        /// </summary>
        //-------------------------------------------------
        public void setBlkSize() {
            // Anchors and pivot go to the top-left, so localPosition is the block's top-left
            // corner and the block extends right and down from it.
            RectTransform trf = this.GetComponent<RectTransform>();
            trf.anchorMin = new Vector2(0f, 1f);
            trf.anchorMax = new Vector2(0f, 1f);
            trf.pivot = new Vector2(0f, 1f);

            // ブロック初期化時はオリジナルサイズで、スケーリングは常に 1.0
            CommonUnity.setRTFSize(trf, getBlkSizeOriginal());
            CommonUnity.setRTFSizeByScale(trf, getBlkSizeScaled(isPanelPalet()));

            // オリジナルサイズからのコントロールの位置調整
            adjustControlPosAll();
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック表示データの登録（Undo対応のため必ずこれを使うこと）
        /// </summary>
        //-------------------------------------------------
        public void setBlkDispData(ENBlkBaseDataType dataType, object data) {
            // Every control edit goes through here. The previous data is read before setData
            // changes it.
            var oldData = blkDispData;

            blkDispData.setData(dataType, data);

            // パレットでない
            if (isPanelBlks()) {
                // An undo unit is recorded only for block-panel blocks after showAt has enabled
                // recording, keyed by idPanelBlk and the class name with the before and after
                // data.
                if (flgUndoBlkDispOn) {
                    var unit = new CLUndoUnitBlkDisp(main, idPanelBlk, getClassName(), oldData, blkDispData);
                    main.listUndo.addUndoUnit(unit);
                }
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック表示データの登録（Undo 対象外）
        /// </summary>
        //-------------------------------------------------
        public void setBlkDispDataAll(STBlkDispData data) {
            // Replaces the whole data with no undo and no control refresh. showBlkBaseData must
            // run afterwards for the controls to show it.
            blkDispData = data;
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロック表示データの取得
        /// </summary>
        //-------------------------------------------------
        public STBlkDispData getBlkDispData() {
            return blkDispData;
        }

        //-------------------------------------------------
        /// <summary>
        /// 中心位置を取得
        /// </summary>
        //-------------------------------------------------
        public Vector2 getCenterPos() {
            // Center in the parent's local space: the top-left localPosition plus half the rect
            // width to the right and half its height downward (negative y), matching the top-left
            // pivot.
            RectTransform trf = this.GetComponent<RectTransform>();
            Vector2 offset = new Vector2(trf.rect.width / 2, -trf.rect.height / 2);
            return (Vector2)trf.localPosition + offset;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのステータスの設定
        /// </summary>
        //-------------------------------------------------
        public void setBlkStatus(ENBlkStatusSetting statusSetting) {

            // ステータスチェンジ
            switch (statusSetting) {
                // running always takes effect, and notRunning recomputes selected or normal even
                // from running. selStatus recomputes only when not running, so selection changes
                // during a run keep the running look.
                case ENBlkStatusSetting.running:
                    blkStatus = ENBlkStatus.running;
                    break;
                case ENBlkStatusSetting.notRunning:
                    if (chkBlkStatusSel()) {
                        blkStatus = ENBlkStatus.selected;
                    } else {
                        blkStatus = ENBlkStatus.normal;
                    }
                    break;
                case ENBlkStatusSetting.selStatus:
                    if (blkStatus != ENBlkStatus.running) {
                        if (chkBlkStatusSel()) {
                            blkStatus = ENBlkStatus.selected;
                        } else {
                            blkStatus = ENBlkStatus.normal;
                        }
                    }
                    break;
            }

            // ステータスの反映
            switch (blkStatus) {
                // The background sprite is loaded by resource name on every call, from the
                // resolved status.
                case ENBlkStatus.normal:
                    imgBlkBaseBack.sprite = CommonSub.getResourceImage("ImgBlock");
                    break;
                case ENBlkStatus.running:
                    imgBlkBaseBack.sprite = CommonSub.getResourceImage("ImgBlockRunning");
                    break;
                case ENBlkStatus.selected:
                    imgBlkBaseBack.sprite = CommonSub.getResourceImage("ImgBlockSelected");
                    break;
            }

            // 実行中のブロックまで、ブロックパネルをスクロールさせる
            if (blkStatus == ENBlkStatus.running) {
                // The sprite has already changed at this point. Only the scroll to the running
                // block depends on the run updating the view.
                if (!main.runMain.getViewUpdate()) {
                    return;
                }
                ((PanelBlks)panel).scrollToBlk(this);
            }
        }

        
        //-------------------------------------------------
        /// <summary>
        /// ブロックのステータスを取得
        /// </summary>
        //-------------------------------------------------
        public ENBlkStatus getBlkStatus() {
            return blkStatus;
        }

        
        //-------------------------------------------------
        /// <summary>
        /// ブロックパネルに属するブロックか？
        /// </summary>
        //-------------------------------------------------
        public bool isPanelBlks() {
            // A block without a list is neither on a panel nor on the palette.
            if (listBlocks == null) {
                return false;
            }
            return listBlocks.isPanelBlks();
        }

        //-------------------------------------------------
        /// <summary>
        /// パレットパネルに属するブロックか？
        /// </summary>
        //-------------------------------------------------
        public bool isPanelPalet() {
            if (listBlocks == null) {
                return false;
            }
            return listBlocks.isPanelPalet();
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのデータをコピー（独自要素はコピーしない）
        /// </summary>
        //-------------------------------------------------
        public void copyBlkBase(BlkBase blkFrom) {
            // Only the shared display data is taken. Subclass state, mesh position, breakpoint and
            // IDs stay unchanged.
            blkDispData = blkFrom.blkDispData;
        }

        //-------------------------------------------------
        /// <summary>
        /// クラス名を取得
        /// </summary>
        //-------------------------------------------------
        public string getClassName() {
            // Runtime type name; save writes it as BlockType, and undo units and tooltips are
            // keyed by it.
            return GetType().Name;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックユーザーの管理の取得
        /// </summary>
        //-------------------------------------------------
        public BlkUserMng getBlkUserMng() {
            return blkUserMng;
        }

        #endregion


        //------------------------------------------------------------------------

        #region protected メソッド（派生クラスの共通処理）

        //-------------------------------------------------
        /// <summary>
        /// 指定したデータ種別のコントロール取得
        /// </summary>
        //-------------------------------------------------
        private Component getControlFromType(ENBlkBaseDataType type) {
            // Maps a data field to the control that shows it. Fields without a control of their
            // own, such as fromSel1 or blkComment, give null.
            switch (type) {
                case ENBlkBaseDataType.tgt1: return cmbTgt1;
                case ENBlkBaseDataType.tgt2: return cmbTgt2;
                case ENBlkBaseDataType.selectUniv: return cmbSelect1;
                case ENBlkBaseDataType.fromVar1: return txbFromVar1;
                case ENBlkBaseDataType.fromReg1: return cmbFromReg1;
                case ENBlkBaseDataType.fromVar2: return txbFromVar2;
                case ENBlkBaseDataType.fromReg2: return cmbFromReg2;
                default: return null;
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// オリジナルサイズに基づいた、全コントロールの大きさ調整を行う
        /// </summary>
        //-------------------------------------------------
        protected virtual void adjustControlPosAll() {
            // 派生先で継承して、個別のサイズ調整を行うこと
        }

        //-------------------------------------------------
        /// <summary>
        /// オリジナルサイズに基づいた、各コントロールの大きさ調整を行う
        /// </summary>
        //-------------------------------------------------
        protected void adjustControlPos(ENAdjustControlPos adjustType) {
            // Positions and widths are fractions of the reference block size, because setBlkSize
            // lays the block out at that size before scaling.
            float wid = getBlkSizeOriginal().x;

            // Applies the same x positions and widths to both From rows. With a 200-unit width the
            // defaults 0.2, 0.7, 0.4 and 0.5 put the variable input at x 40 and 140 wide, and the
            // dropdown at x 80 and 100 wide, both ending at 180.
            void adjustFromXW(float varX, float varW, float regX, float regW) {
                CommonUnity.setRTFWidth(txbFromVar1.GetComponent<RectTransform>(), wid * varW);
                CommonUnity.setRTFWidth(cmbFromReg1.GetComponent<RectTransform>(), wid * regW);
                CommonUnity.setTFLocalPosX(txbFromVar1.transform, wid * varX);
                CommonUnity.setTFLocalPosX(cmbFromReg1.transform, wid * regX);

                CommonUnity.setRTFWidth(txbFromVar2.GetComponent<RectTransform>(), wid * varW);
                CommonUnity.setRTFWidth(cmbFromReg2.GetComponent<RectTransform>(), wid * regW);
                CommonUnity.setTFLocalPosX(txbFromVar2.transform, wid * varX);
                CommonUnity.setTFLocalPosX(cmbFromReg2.transform, wid * regX);
            }

            float hei = getBlkSizeOriginal().y;
            float varX = 0.2f;      // variable X開始位置（ブロックサイズに対する比）
            float varW = 0.7f;      // variable Width
            float regX = 0.4f;      // register　X開始位置
            float regW = 0.5f;      // register Width

            switch (adjustType) {
                // Both controls now end at 0.85 of the width instead of 0.9. With a 200-unit width
                // the input is at x 40 and 130 wide, and the dropdown at x 70 and 100 wide.
                case ENAdjustControlPos.fromUnit:
                    varW = 0.65f;
                    regX = 0.35f;
                    adjustFromXW(varX, varW, regX, regW);
                    return;

                // Label and select combo start at 0.45 of the width, the label 1/16 of the height
                // down and the combo a quarter down, at half the width. For 200x200 that is x 90,
                // label y -12.5, combo y -50 and width 100.
                case ENAdjustControlPos.selectUp:
                    CommonUnity.setTFLocalPosX(lblSelect1.transform, wid / 2f - wid / 20f);
                    CommonUnity.setTFLocalPosY(lblSelect1.transform, -hei / 16f);

                    CommonUnity.setTFLocalPosX(cmbSelect1.transform, wid / 2f - wid / 20f);
                    CommonUnity.setTFLocalPosY(cmbSelect1.transform, -hei / 4f);
                    CommonUnity.setRTFWidth(cmbSelect1.GetComponent<RectTransform>(), wid / 2);
                    return;

                // The select combo takes the current y of the From1 register dropdown, so any move
                // of that dropdown must come first. It starts at 1/20 of the width and spans 9/10,
                // for example x 10 and width 180 on a 200-unit block.
                case ENAdjustControlPos.selectOnly:
                    CommonUnity.setTFLocalPosY(cmbSelect1.transform, cmbFromReg1.transform.localPosition.y);
                    CommonUnity.setTFLocalPosX(cmbSelect1.transform, wid / 20f);
                    CommonUnity.setRTFWidth(cmbSelect1.GetComponent<RectTransform>(), wid * 9f / 10f);
                    return;

                // Centered narrower combo: x at 1/5 and width 3/5, for example x 40 and width 120
                // on a 200-unit block, leaving 40 on each side.
                case ENAdjustControlPos.selectOnlyNarrow:
                    CommonUnity.setTFLocalPosY(cmbSelect1.transform, cmbFromReg1.transform.localPosition.y);
                    CommonUnity.setTFLocalPosX(cmbSelect1.transform, wid / 5f);
                    CommonUnity.setRTFWidth(cmbSelect1.GetComponent<RectTransform>(), wid * 3f / 5f);
                    return;

                // Moving the input start to 0.25 makes both controls end at 0.9 of the width, with
                // the dropdown kept at the default 0.4 and 0.5.
                case ENAdjustControlPos.fromLabel:
                    varX = 0.25f;
                    varW = 0.65f;
                    regX = 0.4f;
                    regW = 0.5f;
                    adjustFromXW(varX, varW, regX, regW);
                    return;

                // Centers the icon using its own rect size. y is negative because downward
                // positions are negative under the top-left pivot; a 200x200 block with an 80x80
                // icon gives (60, -60).
                case ENAdjustControlPos.iconCenter:
                    // アイコンの中央寄せ
                    Vector2 iconSize = imgIcon.GetComponent<RectTransform>().rect.size;
                    CommonUnity.setTFLocalPosX(imgIcon.transform, wid / 2f - iconSize.x / 2f);
                    CommonUnity.setTFLocalPosY(imgIcon.transform, -(hei / 2f - iconSize.y / 2f));
                    return;

                // Places the run status panel one panel height above the current y of the From1
                // variable input, so the result depends on where that input was moved before.
                case ENAdjustControlPos.statusAboveFrom1:
                    // ラベルFrom1の上に表示
                    float nextDispPos = txbFromVar1.transform.localPosition.y + 
                                        CommonUnity.getRTFHeight(pnlRunStatus.GetComponent<RectTransform>());
                    CommonUnity.setTFLocalPosY(pnlRunStatus.transform, nextDispPos);
                    return;

                // Moves the From1 input and dropdown to 7/10 of the height down, then puts
                // lblFrom1 one label height above the new input y and widens it to 9/10. A 200
                // height and a 30-high label give controls at -140 and the label at -110.
                case ENAdjustControlPos.lblFrom1AboveFrom1:
                    nextDispPos = txbFromVar1.transform.localPosition.y;
                    CommonUnity.setTFLocalPosY(txbFromVar1.transform, -hei * 3.5f / 5f);
                    CommonUnity.setTFLocalPosY(cmbFromReg1.transform, -hei * 3.5f / 5f);
                    nextDispPos = txbFromVar1.transform.localPosition.y + CommonUnity.getRTFHeight(lblFrom1.GetComponent<RectTransform>());
                    CommonUnity.setTFLocalPosY(lblFrom1.transform, nextDispPos);
                    CommonUnity.setRTFWidth(lblFrom1.GetComponent<RectTransform>(), wid * 9f / 10f);
                    return;

                // Values without a case of their own get the standard From layout.
                default:
                    // 特殊指定なし
                    adjustFromXW(varX, varW, regX, regW);
                    break;
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// 大きい編集モードに設定
        ///   posMouse: ブロック内のコントロールをクリックして設定した場合のマウスの位置
        /// </summary>
        //-------------------------------------------------
        public void setLargeEditMode(ENOnOffToggle oft, Vector2? posMouse = null) {

            // convOnOffToggle turns oft into the wanted state given the current flag. Asking for
            // the state already held returns at once, so repeated on requests from eventGOSelect
            // do nothing.
            bool flg = CommonSub.convOnOffToggle(oft, flgLargeEditMode);
            if (flg == flgLargeEditMode) {
                return;
            }

            // ON にした場合
            if (flg) {
                // Only one block is enlarged at a time: the others are shrunk first. This block
                // then moves under the root canvas with its world position kept, so it is no
                // longer laid out inside the panel content.
                getPanelBlks().setLargeEditModeAllOff();
                transform.SetParent(CommonUnity.getRootRTF(), true);

                // ブロックが移動する前に、マウスのある位置のコントロールを取得しておく
                Component selCon = getFromAtMouse(posMouse);

                resizeLargeEditBlk();

                setControlsEnabled(true);
                // The From control under the click gets UI focus, so the user can type or pick
                // straight away.
                if (selCon != null) {
                    EventSystem.current.SetSelectedGameObject(selCon.gameObject);
                }
            } else {
                // Switching off returns the block to its panel content and snaps it back to its
                // mesh cell at normal size, with a panel refresh.
                transform.SetParent(panelBlks.goContent.transform, true);
                setMeshPosSize(meshPos, true, false);

                setControlsEnabled(false);
            }

            // The flag changes last, so during the calls above getLargeEditMode still reports the
            // previous state.
            flgLargeEditMode = flg;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックが大きい編集モードになっているかを取得
        /// </summary>
        //-------------------------------------------------
        public bool getLargeEditMode() {
            return flgLargeEditMode;
        }

        //-------------------------------------------------
        /// <summary>
        /// マウスの場所があるコントロールを取得
        /// </summary>
        //-------------------------------------------------
        private Component getFromAtMouse(Vector2? posMouse) {
            // Checks in a fixed order: From1 variable, From2 variable, From1 register, From2
            // register. The first active control containing the point wins, and a null position
            // gives null.
            if (posMouse == null) {
                return null;
            }

            if (checkFromAtMouse(posMouse.Value, txbFromVar1)) {
                return txbFromVar1;
            }
            if (checkFromAtMouse(posMouse.Value, txbFromVar2)) {
                return txbFromVar2;
            }
            if (checkFromAtMouse(posMouse.Value, cmbFromReg1)) {
                return cmbFromReg1;
            }
            if (checkFromAtMouse(posMouse.Value, cmbFromReg2)) {
                return cmbFromReg2;
            }
            return null;
        }

        //-------------------------------------------------
        /// <summary>
        /// マウスの場所があるかチェック
        /// </summary>
        //-------------------------------------------------
        private bool checkFromAtMouse(Vector2 posMouse, Component inp) {

            // 不可視の場合
            if (!CommonUnity.getCompActive(inp)) {
                // Hidden controls never match, so only the control actually shown for each row can
                // receive focus.
                return false;
            }

            // posMouse is tested against the control's rectangle in screen space, with no camera
            // passed.
            return RectTransformUtility.RectangleContainsScreenPoint(inp.GetComponent<RectTransform>(), posMouse);
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロックを適切な大きさに変更
        /// </summary>
        //-------------------------------------------------
        public void resizeLargeEditBlk() {

            // テキストボックス等のソフトウェアキーボードの高さを測定する
            float keyHei = CommonUnity.getTouchScreenKeyboardHeight();

            // 座標系統一
            Vector2 orgSize = getBlkSizeScaled(isPanelPalet());                      // 元の大きさ
            // Usable height is the root canvas height minus the on-screen keyboard height
            // converted to MC units.
            float maxHei = CommonUnity.getRootRTF().rect.height - CommonBlk.convWorldHeightToMCHeight(keyHei);

            Vector2 newSize = new Vector2();
            // The height is the scaled size times the mesh-based ratio, capped at the usable
            // height, and the width follows by the same factor to keep the aspect. 98x98 at ratio
            // 2.5 wants 245; with only 200 usable it becomes 200x200.
            newSize.y = Mathf.Min(maxHei, orgSize.y * getLargeEditBlkRatio());
            newSize.x = orgSize.x * (newSize.y / orgSize.y);

            // ブロックの縮尺を設定（キーボードを考慮）
            RectTransform trf = this.GetComponent<RectTransform>();
            CommonUnity.setRTFSizeByScale(trf, newSize);

            // ブロックの左上表示位置を設定
            Vector3[] rootCornerArray = new Vector3[4];
            // World corners are ordered bottom-left, top-left, top-right, bottom-right. Raising
            // the two bottom corners by the keyboard height treats the keyboard area as outside
            // the root.
            CommonUnity.getRootRTF().GetWorldCorners(rootCornerArray);

            rootCornerArray[0].y += keyHei;
            rootCornerArray[3].y += keyHei;

            Vector3[] blkCornerArray = new Vector3[4];
            trf.GetWorldCorners(blkCornerArray);
            Vector2 pos = trf.position;             // 元の座標

            // ルートキャンバスからはみ出した場合は調整する
            if (blkCornerArray[0].x < rootCornerArray[0].x) {
                pos.x += rootCornerArray[0].x - blkCornerArray[0].x;                          // 左にはみ出した分、右へ調整
            }
            if (rootCornerArray[2].x < blkCornerArray[2].x) {
                pos.x -= (blkCornerArray[2].x - rootCornerArray[2].x);                        // 右にはみ出した分、左へ調整
            }

            if (blkCornerArray[0].y < rootCornerArray[0].y) {
                pos.y += (rootCornerArray[0].y - blkCornerArray[0].y);                        // 下にはみ出した分、上へ調整
            }
            if (rootCornerArray[2].y < blkCornerArray[2].y) {
                pos.y -= (blkCornerArray[2].y - rootCornerArray[2].y);                        // 上にはみ出した分、下へ調整
            }
            trf.position = pos;

            // ルールを守れなくても、最低このくらいは欲しい（余裕分の半分も）
            float margin = keyHei * 0.5f;

            // margin を満たしてないなら、上に表示するように調整する
            trf.GetWorldCorners(blkCornerArray);
            float spaceBelow = blkCornerArray[0].y - rootCornerArray[0].y;
            // When less than half a keyboard height stays free below the block, it moves up by the
            // shortfall, but no further than the space left above. A 300 keyboard gives a margin
            // of 150; 50 below and 80 above leave a shortfall of 100, so the block moves up 80.
            if (margin > 0f && margin > spaceBelow) {
                float adjust = margin - spaceBelow;
                float spaceAbove = rootCornerArray[2].y - blkCornerArray[2].y;   // 上はどれだけ余ってる？
                float newUp = 0f;
                if (spaceAbove > 0f) {
                    if (spaceAbove > adjust) {
                        newUp = adjust;
                    } else {
                        newUp = spaceAbove;
                    }
                    pos.y += newUp;
                    trf.position = pos;
                }
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// 大きくしたブロックの倍率
        /// </summary>
        //-------------------------------------------------
        private float getLargeEditBlkRatio() {
            // メッシュサイズに基づく、編集中ブロックの拡大度を返す
            switch (Settings.meshSize.x) {
                // Smaller meshes get stronger enlargement, from 3.5 for XS down to 1.8 for XL. Any
                // other mesh width uses 2.5.
                case Settings.CMeshSizeXS: return 3.5f;
                case Settings.CMeshSizeS: return 3f;
                case Settings.CMeshSizeM: return 2.5f;
                case Settings.CMeshSizeL: return 2.0f;
                case Settings.CMeshSizeXL: return 1.8f;
                default: return 2.5f;
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// コントロールの有効／無効を設定
        /// </summary>
        //-------------------------------------------------
        public void setControlsEnabled(bool flgEnable) {
            // Blocks not on a block panel are always shown disabled, whatever is asked.
            if (!isPanelBlks()) {
                flgEnable = false;
            }

            // The disable panel is active exactly when the controls are not enabled, covering
            // them.
            CommonUnity.setCompActive(pnlControlDisable, !flgEnable);

            Color bkColor;
            // Editable controls get a white background and disabled ones light gray. Only colors
            // change here; the controls' own interactable state is left as it is.
            if (flgEnable){
                bkColor = Color.white;
            } else {
                bkColor = Settings.CColor_LightGray;

            }
            cmbTgt1.GetComponent<Image>().color = bkColor;
            cmbTgt2.GetComponent<Image>().color = bkColor;
            cmbSelect1.GetComponent<Image>().color = bkColor;
            cmbFromReg1.GetComponent<Image>().color = bkColor;
            cmbFromReg2.GetComponent<Image>().color = bkColor;
            txbFromVar1.GetComponent<Image>().color = bkColor;
            txbFromVar2.GetComponent<Image>().color = bkColor;
        }

        //-------------------------------------------------
        /// <summary>
        /// 変数テキストボックスに値を設定
        /// </summary>
        //-------------------------------------------------
        protected void setTxbFromVar(int fromNo, string txt) {
            // fromNo values other than 1 or 2 are ignored. The value goes through setBlkDispData,
            // so it is undoable once the block is shown.
            if (fromNo == 1) {
                setBlkDispData(ENBlkBaseDataType.fromVar1, txt);
            }
            if (fromNo == 2) {
                setBlkDispData(ENBlkBaseDataType.fromVar2, txt);
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// レジスタ名を取得
        /// </summary>
        //-------------------------------------------------
        public static string convRegIntToStr(int reg_no) {
            // Register index 0 becomes R0, 3 becomes R3. The index is the zero-based option
            // position in the register dropdowns.
            return "R" + reg_no.ToString();
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのレジスタ名セットを現在のレジスタ数にあわせて設定しなおす
        /// </summary>
        //-------------------------------------------------
        public void setCmbNumReg() {
            // All four register dropdowns are resized to Settings.numRegCur entries, whether or
            // not the block shows them.
            setCmbNumRegSub(cmbTgt1);
            setCmbNumRegSub(cmbTgt2);
            setCmbNumRegSub(cmbFromReg1);
            setCmbNumRegSub(cmbFromReg2);
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのレジスタ名セットを現在のレジスタ数にあわせて設定しなおす - Sub
        /// </summary>
        //-------------------------------------------------
        private void setCmbNumRegSub(Dropdown dropDown) {
            int oldSelecting = dropDown.value;

            // Grows by appending names for the missing indexes and shrinks by removing from the
            // end, so existing entries keep their index.
            if (dropDown.options.Count < Settings.numRegCur) {
                for (int i = dropDown.options.Count; i < Settings.numRegCur; i++) {
                    Dropdown.OptionData regData = new Dropdown.OptionData();
                    regData.text = convRegIntToStr(i);
                    dropDown.options.Add(regData);
                }
            } else {
                for (int i = dropDown.options.Count - 1; i >= Settings.numRegCur; i--) {
                    dropDown.options.RemoveAt(i);
                }
            }

            dropDown.RefreshShownValue();
            // A selection that no longer exists drops to 0; for example, going from 8 to 4
            // registers with R6 selected resets to R0.
            if (oldSelecting >= Settings.numRegCur) {
                oldSelecting = 0;
            }
            // Plain assignment, not the WithoutNotify form. A changed index fires onValueChanged
            // once listeners are registered, which stores it in blkDispData.
            dropDown.value = oldSelecting;
        }

        //-------------------------------------------------
        /// <summary>
        /// 表示するコントロールを設定
        /// </summary>
        //-------------------------------------------------
        protected void setConrolsVisibleSub(bool tgt1, bool tgt2,
                                            bool select,
                                            bool from1, bool from2
        ) {
            //このメソッド内で setblkSize() は呼び出さない（unity呼び出しが重くなるため）
            flgControlVisibleTgt1 = tgt1;
            // Called by derived setControlsVisible. It stores which rows show and resets to a base
            // layout: the icon shows; title, run status, select label, Var/Reg button, From
            // labels, unit labels, breakpoint and comment marks are hidden. Each shown From row
            // displays only the control matching its fromSel.
            flgControlVisibleTgt2 = tgt2;
            flgControlVisibleSelect = select;
            flgControlVisibleFrom1 = from1;
            flgControlVisibleFrom2 = from2;

            CommonUnity.setCompActive(lblTitle, false);
            CommonUnity.setCompActive(pnlRunStatus, false);
            CommonUnity.setCompActive(imgIcon, true);
            CommonUnity.setCompActive(cmbTgt1, flgControlVisibleTgt1);
            CommonUnity.setCompActive(cmbTgt2, flgControlVisibleTgt2);
            CommonUnity.setCompActive(cmbSelect1, flgControlVisibleSelect);
            CommonUnity.setCompActive(lblSelect1, false);

            CommonUnity.setCompActive(btnSelVarReg, false);

            if (flgControlVisibleFrom1) {
                CommonUnity.setCompActive(txbFromVar1, blkDispData.fromSel1 == ENSelVarReg.Var);
                CommonUnity.setCompActive(cmbFromReg1, blkDispData.fromSel1 == ENSelVarReg.Reg);
            } else {
                CommonUnity.setCompActive(txbFromVar1, false);
                CommonUnity.setCompActive(cmbFromReg1, false);
            }
            CommonUnity.setCompActive(lblFrom1, false);
            CommonUnity.setCompActive(lblFrom1Unit, false);

            if (flgControlVisibleFrom2) {
                CommonUnity.setCompActive(txbFromVar2, blkDispData.fromSel2 == ENSelVarReg.Var);
                CommonUnity.setCompActive(cmbFromReg2, blkDispData.fromSel2 == ENSelVarReg.Reg);
            } else {
                CommonUnity.setCompActive(txbFromVar2, false);
                CommonUnity.setCompActive(cmbFromReg2, false);
            }
            CommonUnity.setCompActive(lblFrom2, false);
            CommonUnity.setCompActive(lblFrom2Unit, false);

            CommonUnity.setCompActive(imgBreakPoint, false);
            CommonUnity.setCompActive(imgCommentExist, false);

            // ブロック調整
            Vector2 blkSizeOrg = getBlkSizeOriginal();
            // With one From row, its input, dropdown, label and unit label move to 3/5 of the
            // height down, for example y -120 on a 200-high block, replacing the y given in
            // getControls.
            if (!flgControlVisibleFrom2) {
                // 表示している fromが１個の場合は、from の位置をTargetの側に移動する
                    CommonUnity.setTFLocalPosY(txbFromVar1.transform, -blkSizeOrg.y * 3f / 5f);
                    CommonUnity.setTFLocalPosY(cmbFromReg1.transform, -blkSizeOrg.y * 3f / 5f);
                    CommonUnity.setTFLocalPosY(lblFrom1.transform, -blkSizeOrg.y * 3f / 5f);
                    CommonUnity.setTFLocalPosY(lblFrom1Unit.transform, -blkSizeOrg.y * 3f / 5f);
            }

            // targetが2個の場合はコントロールを少し上に移動する
            if (flgControlVisibleTgt2) {
                // With two targets, the first target combo moves up to 1/15 of the height down,
                // about -13.3 on a 200-high block.
                CommonUnity.setTFLocalPosY(cmbTgt1.transform, -blkSizeOrg.y * 1f / 15f);
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// 選択コンボボックスを初期化
        /// </summary>
        //-------------------------------------------------
        protected void initCmbSelect(CmbSelectList list) {
            // Rebuilds the select combo from list. With owner draw on, each option carries a
            // sprite chosen by the item's universal string.
            cmbSelectList = list;
            cmbSelect1.ClearOptions();

            // 文字揃え
            cmbSelect1.captionText.alignment = list.textAlign;
            cmbSelect1.itemText.alignment = list.textAlign;

            foreach (var item in cmbSelectList) {
                Dropdown.OptionData opt;
                if (cmbSelectList.flgOwnerDraw) {
                    Sprite spOwner = getCmbSelectSpriteByColorString(item.strUniv);
                    opt = new Dropdown.OptionData(item.strDisp, spOwner);
                } else {
                    opt = new Dropdown.OptionData(item.strDisp);
                }
                cmbSelect1.options.Add(opt);
            }

            // 表示データ（文字部分）の設定
            setBlkDispData(ENBlkBaseDataType.selectUniv, cmbSelectList.defaultUniv);
            // selectUniv is reset to the list default through setBlkDispData, which is undoable
            // only if the block is already shown. The combo index is then matched to it; plain
            // assignment fires the combo's listener if it is already registered.
            cmbSelect1.value = cmbSelectList.getIxFromUniv(blkDispData.selectUniv);
            initCmbSelectColor();
            cmbSelect1.RefreshShownValue();
        }


        //-------------------------------------------------
        /// <summary>
        /// OwnerDraw用 文字列から画像取得
        /// </summary>
        //-------------------------------------------------
        private Sprite getCmbSelectSpriteByColorString(string colorString) {
            // Sprite resource names are imgCmbSelect_ followed by the item's universal string.
            return CommonSub.getResourceImage("imgCmbSelect_" + colorString);
        }

        //-------------------------------------------------
        /// <summary>
        /// OwnerDraw用
        /// </summary>
        //-------------------------------------------------
        private void initCmbSelectColor() {
            Text txtCaption = cmbSelect1.captionText;
            Image imgCaption = cmbSelect1.captionImage;
            Text txtItem = cmbSelect1.itemText;
            Image imgItem = cmbSelect1.itemImage;

            // With owner draw, caption and item text are offset past their image width plus 15 and
            // 30; a 40-wide image gives 55 and 70. Without it the text uses fixed offsets of 5 and
            // 25 and both images are hidden.
            if (cmbSelectList.flgOwnerDraw) {
                txtCaption.GetComponent<RectTransform>().setRTFOffsets(
                              imgCaption.GetComponent<RectTransform>().rect.width + 10f + 5f);
                txtItem.GetComponent<RectTransform>().setRTFOffsets(
                              imgItem.GetComponent<RectTransform>().rect.width + 25f + 5f);

            } else {
                txtCaption.GetComponent<RectTransform>().setRTFOffsets(5f);
                txtItem.GetComponent<RectTransform>().setRTFOffsets(25f);
                CommonUnity.setCompActive(imgCaption, false);
                CommonUnity.setCompActive(imgItem, false);
            }
        }




        //-------------------------------------------------
        /// <summary>
        /// 実行時のブロックの左上に、ステータスを表示する
        /// </summary>
        //-------------------------------------------------
        public void showRunStatusString(ENOnOffToggle oft, string strStatus) {
            // oft is resolved against whether the panel is showing now.
            bool curActive = CommonUnity.getCompActive(pnlRunStatus);

            // Turning it on, or toggling from hidden, writes the text and shows the panel.
            // Otherwise the panel is hidden if visible, and its text is left as it is.
            if (CommonSub.convOnOffToggle(oft, curActive)) {
                txtRunStatus.text = strStatus;
                CommonUnity.setCompActive(pnlRunStatus, true);
                return;
            }

            if (curActive) {
                CommonUnity.setCompActive(pnlRunStatus, false);
            }
            return;
        }



        //-------------------------------------------------
        /// <summary>
        /// 実行時のブロックの左上に、ステータスを表示する
        /// </summary>
        //-------------------------------------------------
        public virtual void showRunStatus(RunMain runMain, RunCtrl ctrl) {
            // 標準では何もしない
        }


        #endregion


        //------------------------------------------------------------------------

        #region イベント処理（委任）

        //-------------------------------------------------
        /// <summary>
        /// ブレークポイントを取得
        /// </summary>
        //-------------------------------------------------
        public bool getFlgBreakPoint()
        {
            return flgBreakPoint;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブレークポイントを切り替える
        /// </summary>
        //-------------------------------------------------
        public void setFlgBreakPoint() {
            // Toggles the flag and refreshes the mark. The flag flips for palette blocks too, but
            // showBreakPoint draws the mark only on block-panel blocks.
            flgBreakPoint = !flgBreakPoint;
            showBreakPoint();
        }

        //-------------------------------------------------
        /// <summary>
        /// ブレークポイントを表示する
        /// </summary>
        //-------------------------------------------------
        public void showBreakPoint() {
            if (!isPanelBlks()) {
                return;
            }

            // The mark simply follows the flag.
            CommonUnity.setCompActive(imgBreakPoint, flgBreakPoint);
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロックのツールチップを表示
        /// </summary>
        //-------------------------------------------------
        private void showBlkToolTip() {
            // The tooltip is placed at the block's top-left in MC coordinates.
            string toolTipStr = getToolTipString();

            main.pnlToolTip.showToolTip(
                toolTipStr
                , CommonBlk.convWorldPosToMCPosFLB(transform.position)
            );
        }

        //-------------------------------------------------
        /// <summary>
        /// ツールチップを非表示
        /// </summary>
        //-------------------------------------------------
        private void hideBlkToolTip() {
            main.pnlToolTip.hideToolTip();
        }

        //-------------------------------------------------
        /// <summary>
        /// ツールチップのメッセージを取得
        /// </summary>
        //-------------------------------------------------
        public string getToolTipString() {
            string blkType = GetType().Name;
            string strData;

            // User blocks show their manager's title and memo on two lines joined by CR LF. Every
            // other block looks up a resource string keyed by the tooltip prefix plus its class
            // name.
            if (blkType == typeof(BlkUser).Name) {
                BlkUserMng users = getBlkUserMng();
                strData = users.getBlkUserTitle() + "\r\n" + users.getBlkUserMemo();
            } else {
                strData = CommonSub.getResourceString(Settings.CToolTip_Blk + blkType);
            }

            return strData;
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロックをxml保存
        /// </summary>
        //-------------------------------------------------
        public void save(RDWRMain.CLXmlWriter writer) {
            // BlockType records the class name. User blocks add an ID attribute naming their
            // definition; other blocks pass an empty attribute name and value.
            if (GetType() == typeof(BlkUser)) {
                writer.startElement("Block", "BlockType", getClassName(), "ID", getBlkUserMng().getBlkUserID());
            } else {
                writer.startElement("Block", "BlockType", getClassName(), "", "");
            }

            // Children are written in a fixed order with the values as stored in blkDispData. load
            // matches children by name, so their order does not matter when reading.
            writer.writeElement("MeshX", meshPos.X.ToString());
            writer.writeElement("MeshY", meshPos.Y.ToString());
            writer.writeElement("Target1", blkDispData.tgt1);
            writer.writeElement("Target2", blkDispData.tgt2);
            // FromSel is written as the enum name. load treats Var as variable mode and any other
            // text as register mode.
            writer.writeElement("FromSel1", blkDispData.fromSel1.ToString());
            writer.writeElement("FromVar1", blkDispData.fromVar1);
            writer.writeElement("FromReg1", blkDispData.fromReg1);
            writer.writeElement("FromSel2", blkDispData.fromSel2.ToString());
            writer.writeElement("FromVar2", blkDispData.fromVar2);
            writer.writeElement("FromReg2", blkDispData.fromReg2);
            writer.writeElement("Select1", blkDispData.selectUniv);
            writer.writeElement("BlkComment", blkDispData.blkComment);
            writer.endElement();
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロックをxml読込
        /// </summary>
        //-------------------------------------------------
        public void load(RDWRMain.CLXmlReader reader) {
            // 派生はツール、パネルで、初期化するメソッドが必要だが、メソッドの冒頭で、この処理を実行すればよい
            // またキャラクター数等の処理は、派生で実施する

            // メッシュ位置
            Point meshPos = new Point();
            // Reads forward from the reader's position, handling known child elements by name and
            // skipping any other nodes, until the Block end tag. For a block not yet shown, every
            // value set here records no undo, because showAt runs only at the end.
            bool flgEnd = false;

            while (reader.Read()) {
                switch (reader.NodeType) {
                    case XmlNodeType.Element:

                        switch (reader.Name) {
                            case "MeshX":
                                // The local meshPos starts at (0, 0), so a missing MeshX or MeshY
                                // leaves that coordinate 0. Convert.ToInt32 throws on non-numeric
                                // text, which ends the load there.
                                meshPos.X = Convert.ToInt32(reader.getElementValue());
                                break;
                            case "MeshY":
                                meshPos.Y = Convert.ToInt32(reader.getElementValue());
                                break;
                            // Target is read exactly like Target1 and fills tgt1.
                            case "Target":
                                // 下位バージョンの場合
                                int regVal = Convert.ToInt32(reader.getElementValue());
                                // Each register index is checked first, so an index at or above
                                // the current register count raises the count before the value is
                                // stored.
                                chkRegNum(regVal);
                                setBlkDispData(ENBlkBaseDataType.tgt1, regVal);
                                break;
                            case "Target1":
                                regVal = Convert.ToInt32(reader.getElementValue());
                                chkRegNum(regVal);
                                setBlkDispData(ENBlkBaseDataType.tgt1, regVal);
                                break;
                            case "Target2":
                                regVal = Convert.ToInt32(reader.getElementValue());
                                chkRegNum(regVal);
                                setBlkDispData(ENBlkBaseDataType.tgt2, regVal);
                                break;
                            case "FromSel1":
                                // Any text other than Var selects register mode.
                                if (reader.getElementValue() == "Var") {
                                    setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Var);
                                } else {
                                    setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Reg);
                                }
                                break;
                            case "FromSel2":
                                if (reader.getElementValue() == "Var") {
                                    setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Var);
                                } else {
                                    setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Reg);
                                }
                                break;

                            case "FromVar1":
                                // Goes through setTxbFromVar, which stores the text for row 1 or 2
                                // via setBlkDispData.
                                setTxbFromVar(1, reader.getElementValue());
                                break;
                            case "FromReg1":
                                regVal = Convert.ToInt32(reader.getElementValue());
                                chkRegNum(regVal);
                                setBlkDispData(ENBlkBaseDataType.fromReg1, regVal);
                                break;
                            case "FromVar2":
                                setTxbFromVar(2, reader.getElementValue());
                                break;
                            case "FromReg2":
                                regVal = Convert.ToInt32(reader.getElementValue());
                                chkRegNum(regVal);
                                setBlkDispData(ENBlkBaseDataType.fromReg2, regVal);
                                break;
                            case "Select1":
                                setBlkDispData(ENBlkBaseDataType.selectUniv, reader.getElementValue());
                                break;
                            case "BlkComment":
                                setBlkDispData(ENBlkBaseDataType.blkComment, reader.getElementValue());
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        // 要素の終わりを見つけたときは、ループを抜ける
                        if (reader.Name == "Block") {
                            flgEnd = true;
                        }
                        break;
                }

                if (flgEnd) {
                    break;
                }
            }

            // showAt places the block on the cell read above, writes it into the meshPos field,
            // shows the loaded values and enables undo recording.
            showAt(meshPos);
        }
        /// <summary>
        /// When a register index is not below the current register count, asks RunMain to set the
        /// count to CNumRegMax, passing false. With 8 registers, index 8 triggers it and index 7
        /// does not.
        /// </summary>
        private void chkRegNum(int selIx)
        {
            if (selIx >= Settings.numRegCur) {
                main.runMain.setNumRegCur(Settings.CNumRegMax, false);
            }
        }


        //-------------------------------------------------
        /// <summary>
        /// ブロック実行
        /// </summary>
        //-------------------------------------------------
        public BlkBase run(RunMain runMain, RunCtrl ctrl) {
            // ブロックの実行ロジック
            BlkBase retBlk = runLogic(runMain, ctrl);

            // ブロックの待機などは、メインスレッドで実施
            return retBlk;
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック実行PreProc
        /// </summary>
        //-------------------------------------------------
        public virtual void runPreProc(RunMain runMain, RunCtrl ctrl) {
            // 実行中表示
            if (runMain.getViewUpdate()) {
                // Highlighting happens only when the run updates the view, and setBlkStatus then
                // also scrolls the panel to this block.
                setBlkStatus(ENBlkStatusSetting.running);
            }

            // toio系ブロックで、toioが未接続の時はエラー
            if (isToioBlk() && main.toioMain.getToioConnectStatus() != ENToioConnectStatus.connected) {
                // For BlkToioBase subclasses, the run stops with a CLException unless the
                // connection status is connected.
                throw new CLException("R1022_ToioDisconnected");
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// ブロック実行PostProc
        /// </summary>
        //-------------------------------------------------
        public void runPostProc(RunMain runMain, RunCtrl ctrl) {
            // 実行完了表示
            runMain.disp(false);
            // After runMain.disp(false), notRunning recomputes selection, so a block selected
            // before the run shows as selected again.
            setBlkStatus(ENBlkStatusSetting.notRunning);
        }


        /// <summary>
        /// From1のCLVarを取得
        /// </summary>
        protected CLVar getFrom1Var() {
            CLVar clvar;
            // Variable mode parses the From1 text into a CLVar, and register mode reads the
            // register at fromReg1 from runMain. Only fromSel1 decides which one is used, not
            // which control is visible.
            if (blkDispData.fromSel1 == ENSelVarReg.Var) {
                clvar = CLVar.getVarFromStr(blkDispData.fromVar1);
            } else {
                clvar = main.runMain.getReg(blkDispData.fromReg1);
            }
            return clvar;
        }

        /// <summary>
        /// From2のCLVarを取得
        /// </summary>
        protected CLVar getFrom2Var() {
            CLVar clvar;
            // Same choice for row 2, decided by fromSel2.
            if (blkDispData.fromSel2 == ENSelVarReg.Var) {
                clvar = CLVar.getVarFromStr(blkDispData.fromVar2);
            } else {
                clvar = main.runMain.getReg(blkDispData.fromReg2);
            }
            return clvar;
        }

        /// <summary>
        /// tgt1レジスタを取得
        /// </summary>
        protected int getTgt1Reg() {
            return blkDispData.tgt1;
        }

        /// <summary>
        /// tgt2レジスタを取得
        /// </summary>
        protected int getTgt2Reg() {
            return blkDispData.tgt2;
        }

        /// <summary>
        /// SelectUnivデータを取得
        /// </summary>
        public string getSelectUniv() {
            return blkDispData.selectUniv;
        }
        #endregion


        //------------------------------------------------------------------------

        #region 独自メソッド

        public int getUsedRegMax() {
            // Highest register index in use among the visible target combos and the visible From
            // rows in register mode. It returns 0 when none is in use, the same as when only R0 is
            // used.
            int retVal = 0;
            if (flgControlVisibleTgt1) {
                int comReg = getTgt1Reg();
                if (comReg > retVal) {
                    retVal = comReg;
                }
            }
            if (flgControlVisibleTgt2) {
                int comReg = getTgt2Reg();
                if (comReg > retVal) {
                    retVal = comReg;
                }
            }
            if (flgControlVisibleFrom1 && blkDispData.fromSel1 == ENSelVarReg.Reg) {
                // From rows are read from the dropdown values, while targets come from
                // blkDispData.
                int comReg = cmbFromReg1.value;
                if (comReg > retVal) {
                    retVal = comReg;
                }
            }
            if (flgControlVisibleFrom2 && blkDispData.fromSel2 == ENSelVarReg.Reg) {
                int comReg = cmbFromReg2.value;
                if (comReg > retVal) {
                    retVal = comReg;
                }
            }
            return retVal;
        }
        #endregion


        //------------------------------------------------------------------------

        #region イベント処理

        private void eventCmbTgt1_OnValueChanged(int value) {
            // Each combo handler stores the new index through setBlkDispData, which is undoable
            // once shown. It then marks the program changed through the ListBlocksMain's
            // block-user manager.
            setBlkDispData(ENBlkBaseDataType.tgt1, value);
            setChanged();
        }

        private void eventCmbTgt2_OnValueChanged(int value) {
            setBlkDispData(ENBlkBaseDataType.tgt2, value);
            setChanged();
        }

        private void eventCmbFromReg1_OnValueChanged(int value) {
            setBlkDispData(ENBlkBaseDataType.fromReg1, value);
            setChanged();
        }

        private void eventCmbFromReg2_OnValueChanged(int value) {
            setBlkDispData(ENBlkBaseDataType.fromReg2, value);
            setChanged();
        }

        private void eventCmbSelect1_OnValueChanged(int value) {
            // The select combo's index is turned back into its universal string before storing.
            setBlkDispData(ENBlkBaseDataType.selectUniv, cmbSelectList.getUnivFromIx(value));
            setChanged();
        }

        private void eventtxbFromVar1_OnValueChanged(string value) {
            // The previously stored text is kept so chkZenSuu can compare it with the newly stored
            // text.
            var oldStr = blkDispData.fromVar1;
            setBlkDispData(ENBlkBaseDataType.fromVar1, value);
            chkZenSuu(oldStr, blkDispData.fromVar1);
            setChanged();
        }

        private void eventtxbFromVar2_OnValueChanged(string value) {
            var oldStr = blkDispData.fromVar2;
            setBlkDispData(ENBlkBaseDataType.fromVar2, value);
            chkZenSuu(oldStr, blkDispData.fromVar2);
            setChanged();
        }

        /// <summary>
        /// Allows at most one such message at a time; the dialog callback clears it when the dialog
        /// returns.
        /// </summary>
        bool flgShownZenSuuMsg = false;

        private void chkZenSuu(string lastStr, string curStr) {
            if (flgShownZenSuuMsg) {
                return;
            }

            // The message E2001_ZenSuuCheck appears only when the old text has no character
            // chkContainsZenSuu reports and the new text has one. Edits that keep or remove such
            // characters show nothing.
            bool oldHC = CommonBlk.chkContainsZenSuu(lastStr);
            bool curHC = CommonBlk.chkContainsZenSuu(curStr);

            // 前はhankakuだけど、今はzenkaku
            if (!oldHC) {
                if (curHC) {
                    flgShownZenSuuMsg = true;
                    CommonBlk.subMessage("E2001_ZenSuuCheck", (ENDialogResult ret) => { flgShownZenSuuMsg = false; });
                }
            } 
        }

        /// <summary>
        /// Times from Time.realtimeSinceStartup in seconds: the last press, and the last release
        /// used for double click detection.
        /// </summary>
        private float timeOnPointerDownLast = 0.0f;
        private float timeOnPointerUpLast = 0.0f;

        private void eventBlk_OnPointerDown(BaseEventData data) {
            var pdata = (PointerEventData)data;

            // The press time lets OnPointerUp tell a quick tap from a long press.
            timeOnPointerDownLast = Time.realtimeSinceStartup;
        }

        private void eventBlk_OnPointerUp(BaseEventData data) {
            var pdata = (PointerEventData)data;
            float curTime = Time.realtimeSinceStartup;

            if (isPanelPalet()) {
                // On the palette, a press and release shorter than CInterval_DoubleClick selects
                // the block and shows its tooltip.
                if ((curTime - timeOnPointerDownLast) < Settings.CInterval_DoubleClick) {
                    getPanelPalet().setBlkSelected(this);
                    showBlkToolTip();
                }
            }


            if (isPanelBlks()) {

                // On the block panel, a release that did not end a drag calls setBlkSelected with
                // false after a quick tap and with true after a longer press.
                if (blkDragStatus == ENBlkDragStatus.none) {

                    // ダブルクリック
                    if ((curTime - timeOnPointerDownLast) < Settings.CInterval_DoubleClick) {
                        getPanelBlks().setBlkSelected(this, false);
                    } else {
                        getPanelBlks().setBlkSelected(this, true);
                    }
                }
            }

            // A double click is two releases within CInterval_DoubleClick, measured release to
            // release. With 0.3 s, releases at 10.0 s and 10.25 s count, and a third release soon
            // after counts again.
            if ((curTime - timeOnPointerUpLast) < Settings.CInterval_DoubleClick) {
                eventBlk_OnPointerDoubleClick(pdata);
            }
            // Updated on every release, so each release starts a new double click window.
            timeOnPointerUpLast = curTime;
        }



        /// <summary>
        /// ブロックがダブルクリックされた
        /// </summary>
        private void eventBlk_OnPointerDoubleClick(PointerEventData pdata) {

            // On the block panel the selection is cleared first. User blocks then open their
            // definition for editing, and other blocks toggle large edit mode with the pointer
            // position so the clicked From control gets focus.
            if (isPanelBlks()) {
                main.getCurPanelBlks().clearBlkSelected();

                if (GetType() == typeof(BlkUser)) {
                    blkUserMng.editStart();
                } else {
                    // 変数／レジスタ選択とかの着ベースクラスの処理は、中でかならず exit する
                    setLargeEditMode(ENOnOffToggle.toggle, pdata.position);
                }
            }

            // ユーザーブロック
            if (GetType() == typeof(BlkUser) && isPanelPalet()) {
                // A user block on the palette also opens its definition for editing, and the main
                // display is then cleared.
                blkUserMng.editStart();
                main.clearDisp(true, false, false, false, false);
            }
        }

        /// <summary>
        /// 選択ステータスであるかをチェック
        /// </summary>
        private bool chkBlkStatusSel() {
            // Asks whichever container holds the block whether it is selected; a block in neither
            // is never selected.
            bool flg = false;
            if (isPanelBlks()) {
                flg = main.getCurPanelBlks().chkBlkSelected(this);
            }
            if (isPanelPalet()) {
                flg = main.panelPalet.chkBlkSelected(this);
            }

            return flg;
        }


        /// <summary>
        /// (CanvMain から呼び出し) go のイベントなので、パネルから下りてきているが、大きく編集モードでは、go 情報から取得できないので、その対応を行う
        /// </summary>
        public void eventGOSelect(GameObject go) {
            // 大きい編集モードに切り替える
            setLargeEditMode(ENOnOffToggle.on);

            // ドロップダウンならそれに直して、イベント（ポインタイベントなど）を実行させる
            Dropdown dd = go?.GetComponentInParent<Dropdown>();
            // Selecting any part of the block enters large edit mode first. A hit inside a
            // dropdown, such as its label or arrow, is then treated as the dropdown's own object.
            if (dd != null) {
                go = dd.gameObject;
            }

            // FromReg1, 2, FromVar1, 2 以外の場合は、対象外（ここから下は変数／レジスタ変化操作ボタンの移動や表示処理）
            if (go != cmbFromReg1.gameObject &&
                go != cmbFromReg2.gameObject &&
                go != txbFromVar1.gameObject &&
                go != txbFromVar2.gameObject) {
                // Objects other than the four From controls stop here and leave the Var/Reg button
                // as it is.
                return;
            }

            // go：From1 or From2 のみ
            RectTransform goRTF = go.GetComponent<RectTransform>();
            RectTransform btnRTF = btnSelVarReg.GetComponent<RectTransform>();

            // ブロック内の位置から、ボタンの位置を取得
            Vector2 goLocalLT = goRTF.getRTFLocalLT();
            // The button keeps its x and moves only vertically, so its center lines up with the
            // control's center. A control top of -100, control height 42 and button height 30 give
            // a button top of -100 - 21 + 15 = -106.
            float goH = goRTF.getRTFHeight();
            Vector2 btnLocalLT = btnRTF.getRTFLocalLT();
            float btnH = btnRTF.getRTFHeight();

            // 位置LTの更新
            btnLocalLT.y = goLocalLT.y - goH / 2 + btnH / 2;
            btnSelVarReg.GetComponent<RectTransform>().setRTFLocalLTbyFLT(btnLocalLT);

            // ボタンの表示更新
            if (go == cmbFromReg1.gameObject || go == txbFromVar1.gameObject) {
                // The From1 controls select row 1; the From2 controls select row 2.
                curSelVarRegFrom = 1;
            } else {
                curSelVarRegFrom = 2;
            }

            if (go == txbFromVar1.gameObject) {
                // The variable inputs also get their own select handling.
                txbFromVar1.eventGOSelect();
            }
            if (go == txbFromVar2.gameObject) {
                txbFromVar2.eventGOSelect();
            }

            // The sprite is updated for the row just chosen before the button is shown.
            setSelVarRegImage();
            CommonUnity.setCompActive(btnSelVarReg, true);
        }


        /// <summary>
        /// (CanvMain から呼び出し)
        /// </summary>
        public void eventGODeselect(GameObject go) {
            // ボタンがアクティブになった状態（既に最適な位置にある）に変わる場合は、非アクティブにしないでおく
            if (EventSystem.current.currentSelectedGameObject != btnSelVarReg.gameObject) {
                // The button stays visible when focus has moved onto the button itself, so a click
                // on it right after the input loses focus still works.
                CommonUnity.setCompActive(btnSelVarReg, false);
            }

            // テキストボックス用の判定
            if (go == txbFromVar1.gameObject) {
                // The variable inputs also get their own deselect handling.
                txbFromVar1.eventGODeselect();
            }
            if (go == txbFromVar2.gameObject) {
                txbFromVar2.eventGODeselect();
            }

        }


        /// <summary>
        /// 変数／レジスタ選択ボタンがクリックされた時
        /// </summary>
        private void eventBtnSelVarReg_Click(BaseEventData data) {

            // 変数・レジスタ選択値を切り替える
            if (curSelVarRegFrom == 1) {
                // The switch goes through setBlkDispData, so it is recorded as an undo unit.
                if (blkDispData.fromSel1 == ENSelVarReg.Var) {
                    setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Reg);
                } else {
                    setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Var);
                }

            } else {
                if (blkDispData.fromSel2 == ENSelVarReg.Var) {
                    setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Reg);
                } else {
                    setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Var);
                }
            }
            // After the switch, the program is marked changed, the button sprite is updated, and
            // the row shows the control matching its new mode.
            setChanged();

            // 変数／レジスタボタンの表示を切替
            setSelVarRegImage();

            // Dropdown／Textbox の表示を切替
            setVisibleFromSel();

            // Focus moves to the control now shown for the row served by the button.
            if (curSelVarRegFrom == 1) {
                if (blkDispData.fromSel1 == ENSelVarReg.Var) {
                    EventSystem.current.SetSelectedGameObject(txbFromVar1.gameObject);
                } else {
                    EventSystem.current.SetSelectedGameObject(cmbFromReg1.gameObject);
                }
            } else {
                if (blkDispData.fromSel2 == ENSelVarReg.Var) {
                    EventSystem.current.SetSelectedGameObject(txbFromVar2.gameObject);
                } else {
                    EventSystem.current.SetSelectedGameObject(cmbFromReg2.gameObject);
                }
            }
        }

        #endregion
    }
}
