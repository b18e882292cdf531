/*
 * Drives the title panel above the program editor. It lays out three sub-panels by user level and
 * screen orientation, shows the program memo and the current user block's title, memo and fastest
 * flag, and writes edits back to the block-user managers held by CanvMain. Layout runs once from
 * Start through changeUserLevel and again from Update whenever the panel's rect size changes.
 * Values are pushed into the fields with the WithoutNotify setters, while user edits arrive
 * through the ValueChanged handlers, which update the current manager and mark it changed. New,
 * rename and delete go through dialogs whose callbacks act on the manager that is current when
 * they run.
 */
using ObdeMex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ObdeMex.CommonSub;
using static ObdeMex.CommonUnity;
using static ProgrammingBlock.CommonBlk;

namespace ProgrammingBlock
{
    public class PanelProgTitle : MonoBehaviour
    {
        // メインキャンバス
        private CanvMain main;

        // 構成オブジェクト
        private GameObject goPnlBlkUserUndo;
        private GameObject goPnlBlkUserProg;
        private GameObject goPnlBlkUserBlk;
        private InputField inpProgramMemo;

        private InputField inpBlkUserTitle;
        private InputField inpBlkUserMemo;
        private Toggle tglBlkUserFastest;
        private Button btnCloseBlkUser;
        private Button btnNewBlkUser;
        private Button btnDelBlkUser;
        private Button btnChangeBlkUserTitle;

        private Button btnUndo;
        private Button btnRedo;

        /// <summary>
        /// Single-row grid, used for every layout except advanced portrait.
        /// </summary>
        private STGridRowLayDef[] lay_l = new STGridRowLayDef[] {
            new STGridRowLayDef(ENGridLayPattern.ratio, 1.0f),
            };

        /// <summary>
        /// Two equal rows (0.5 + 0.5). Only the advanced portrait layout uses it, and its item set
        /// is the only one that gives an item (goPnlBlkUserBlk) the value 1 in the second argument.
        /// </summary>
        private STGridRowLayDef[] lay_2 = new STGridRowLayDef[] {
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.5f),
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.5f),
            };

        /// <summary>
        /// eventResize picks lay_nl_Items for novice landscape, lay_np_Items for novice portrait,
        /// lay_al_Items for other levels in landscape and lay_ap_Items for other levels in
        /// portrait.
        /// </summary>
        private STGridRowLayItem[] lay_nl_Items;
        private STGridRowLayItem[] lay_np_Items;
        private STGridRowLayItem[] lay_al_Items;
        private STGridRowLayItem[] lay_ap_Items;

        // Update呼び出し時に使用する前回のサイズ. 変更検知して初期処理する.
        private Vector2 lastRTFSize;

        void Awake()
        {
            // Every child is looked up by object name below this panel, so these names must match
            // the scene hierarchy.
            main = CanvMain.getCanvMain();

            goPnlBlkUserUndo = getGODecendant(gameObject, "pnlBlkUserUndo");

            goPnlBlkUserProg = getGODecendant(gameObject, "pnlBlkUserProg");

            goPnlBlkUserBlk = getGODecendant(gameObject, "pnlBlkUserBlk");

            inpProgramMemo = getCompDecendant<InputField>(gameObject, "inpProgramMemo");

            inpBlkUserTitle = getCompDecendant<InputField>(gameObject, "inpBlkUserTitle");
            inpBlkUserMemo = getCompDecendant<InputField>(gameObject, "inpBlkUserMemo");
            tglBlkUserFastest = getCompDecendant<Toggle>(gameObject, "tglBlkUserFastest");
            btnCloseBlkUser = getCompDecendant<Button>(gameObject, "btnCloseBlkUser");
            btnNewBlkUser = getCompDecendant<Button>(gameObject, "btnNewBlkUser");
            btnDelBlkUser = getCompDecendant<Button>(gameObject, "btnDelBlkUser");
            btnChangeBlkUserTitle = getCompDecendant<Button>(gameObject, "btnChangeBlkUserTitle");

            btnUndo = getCompDecendant<Button>(gameObject, "btnUndo");
            btnRedo = getCompDecendant<Button>(gameObject, "btnRedo");

            // Novice landscape: the undo, program and block panels get ratios 0.2, 0.7 and 0, so
            // the block-user panel is given no share.
            lay_nl_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(goPnlBlkUserUndo, 0, ENGridLayItemPattern.ratio, 0.2f), // ボタンエリア label
                new STGridRowLayItem(goPnlBlkUserProg, 0, ENGridLayItemPattern.ratio, 0.7f), // ボタンエリア action
                new STGridRowLayItem(goPnlBlkUserBlk, 0, ENGridLayItemPattern.ratio, 0f), // ボタンエリア editor
                };
            // Novice portrait: 0.3 + 0.7 + 0 = 1.0, again with no share for the block-user panel.
            lay_np_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(goPnlBlkUserUndo, 0, ENGridLayItemPattern.ratio, 0.3f), // ボタンエリア label
                new STGridRowLayItem(goPnlBlkUserProg, 0, ENGridLayItemPattern.ratio, 0.7f), // ボタンエリア action
                new STGridRowLayItem(goPnlBlkUserBlk, 0, ENGridLayItemPattern.ratio, 0f), // ボタンエリア editor
                };
            // Advanced landscape: all three panels use 0 in the second argument, with 0.1 + 0.35 +
            // 0.55 = 1.0.
            lay_al_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(goPnlBlkUserUndo, 0, ENGridLayItemPattern.ratio, 0.1f), // ボタンエリア label
                new STGridRowLayItem(goPnlBlkUserProg, 0, ENGridLayItemPattern.ratio, 0.35f), // ボタンエリア action
                new STGridRowLayItem(goPnlBlkUserBlk, 0, ENGridLayItemPattern.ratio, 0.55f), // ボタンエリア editor
                };
            // Advanced portrait: undo and program take 0.2 and 0.6 with 0 in the second argument,
            // while the block panel takes 0.8 with 1. This set is paired with lay_2.
            lay_ap_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(goPnlBlkUserUndo, 0, ENGridLayItemPattern.ratio, 0.2f), // ボタンエリア label
                new STGridRowLayItem(goPnlBlkUserProg, 0, ENGridLayItemPattern.ratio, 0.6f), // ボタンエリア action
                new STGridRowLayItem(goPnlBlkUserBlk, 1, ENGridLayItemPattern.ratio, 0.8f), // ボタンエリア editor
                };
        }

        private void Start()
        {
            // Initial layout. Awake has already built the item arrays by the time this runs.
            changeUserLevel();
        }

        void Update()
        {
            checkResize();
        }

        private void checkResize()
        {
            // Polled every frame, so layout follows any size change without an explicit event.
            RectTransform rtfCanvas = GetComponent<RectTransform>();
            Vector2 size = rtfCanvas.rect.size;
            // lastRTFSize starts at (0,0), so the first frame with a real size, for example
            // 800x120, runs eventResize again after the layout done in Start.
            if (lastRTFSize != size)
            {
                lastRTFSize = size;
                eventResize();
            }
        }

        public void eventResize()
        {
            int userLevel = Settings.userLevel;

            // At novice level the choice is between lay_nl_Items and lay_np_Items. At any other
            // level it is between lay_al_Items and lay_ap_Items, and only advanced portrait
            // switches to the two-row lay_2.
            if (userLevel == Settings.CUserLevel_Novice)
            {
                if (CommonSub.getScreenOrientation() == ENScreenOrientation.landscape)
                {
                    GridLayUtil.layoutItems(this, lay_l, lay_nl_Items);
                }
                else
                {
                    GridLayUtil.layoutItems(this, lay_l, lay_np_Items);
                }
            }
            else
            {
                if (CommonSub.getScreenOrientation() == ENScreenOrientation.landscape)
                {
                    GridLayUtil.layoutItems(this, lay_l, lay_al_Items);
                }
                else
                {
                    GridLayUtil.layoutItems(this, lay_2, lay_ap_Items);
                }
            }
        }

        /// <summary>
        /// ユーザー level 変更時処理.
        /// </summary>
        public void changeUserLevel()
        {
            // This only re-runs the layout, which reads Settings.userLevel itself, so Settings
            // must already hold the new level when this is called.
            this.eventResize();

            int userLevel = Settings.userLevel;
        }

        /// <summary>
        /// 起動/終了プログラムユーザーブロック表示.
        /// </summary>
        public void showBlkUserInfo(BlkUserMng mng)
        {
            // The WithoutNotify setters keep the ValueChanged handlers from firing, so showing a
            // block neither writes back into it nor marks it changed.
            inpBlkUserTitle.SetTextWithoutNotify(mng.getBlkUserTitle());
            inpBlkUserMemo.SetTextWithoutNotify(mng.getBlkUserMemo());
            tglBlkUserFastest.SetIsOnWithoutNotify(mng.getBlkUserFastest());

            ENBlkUserMngType mngType = mng.getMngType();
            // For the main manager the title, memo, close, delete, rename and fastest controls are
            // all disabled. The new button stays enabled for every type.
            bool notDefault = (mngType != ENBlkUserMngType.main);
            setCompEnable(inpBlkUserTitle, notDefault);
            setCompEnable(inpBlkUserMemo, notDefault);
            setCompEnable(btnCloseBlkUser, notDefault);
            setCompEnable(btnDelBlkUser, notDefault);
            setCompEnable(btnChangeBlkUserTitle, notDefault);
            setCompEnable(tglBlkUserFastest, notDefault);
        }

        /// <summary>
        /// プログラムヘッダコメント表示.
        /// </summary>
        public void showProgramHeaderCmts()
        {
            // Refreshes the memo field, the register area through CanvMain and the undo/redo
            // buttons in one pass. The memo is set without notify, so the list is not marked
            // changed.
            STProgramHeader header = main.getListBlkUserMng().getProgramHeader();
            inpProgramMemo.SetTextWithoutNotify(header.programMemo);
            main.pnlRegAreaMain.dispRegs(true, true);
            this.enableBtnUndo();
        }

        /// <summary>
        /// Undoボタンenable制御.
        /// </summary>
        public void enableBtnUndo()
        {
            // Each button's enabled state mirrors whether the shared undo list can step back or
            // forward, so this must be called after the list changes.
            CLListUndo ul = main.listUndo;
            setCompEnable(btnUndo, ul.chkCanUndo());
            setCompEnable(btnRedo, ul.chkCanRedo());
        }

        /// <summary>
        /// 起動プログラムメモ入力イベント.
        /// </summary>
        /// <param name="str"></param>
        public void inpProgramMemo_ValueChanged(string str)
        {
            // The argument is not used. The memo is taken from the field's text, stored in the
            // program header, and the manager list is flagged as changed.
            main.getListBlkUserMng().setProgramMemo(inpProgramMemo.text);
            main.getListBlkUserMng().setChanged();
        }

        /// <summary>
        /// ユーザーブロックタイトル入力イベント.
        /// </summary>
        /// <param name="str"></param>
        public void inpBlkUserTitle_ValueChanged(string str)
        {
            // Routed through setBlkUserTitle, which the rename dialog callback also uses, so typed
            // and dialog titles follow the same path.
            setBlkUserTitle(str);
        }

        private void setBlkUserTitle(string str)
        {
            // Applies to the manager that is current at call time and flags it as changed.
            BlkUserMng mng = main.getCurBlkUserMng();
            mng.setBlkUserTitle(str);
            mng.setChanged();
        }

        /// <summary>
        /// ユーザーブロック説明入力イベント.
        /// </summary>
        /// <param name="str"></param>
        public void inpBlkUserMemo_ValueChanged(string str)
        {
            BlkUserMng mng = main.getCurBlkUserMng();
            // Reads the field's text rather than the argument, then flags the current manager as
            // changed.
            mng.setBlkUserMemo(inpBlkUserMemo.text);
            mng.setChanged();
        }

        /// <summary>
        /// ユーザーブロック最速&入力イベント.
        /// </summary>
        /// <param name="chk"></param>
        public void tglBlkUserFastest_ValueChanged(bool chk)
        {
            BlkUserMng mng = main.getCurBlkUserMng();
            // Reads the toggle's state rather than the argument, then flags the current manager as
            // changed.
            mng.setBlkUserFastest(tglBlkUserFastest.isOn);
            mng.setChanged();
        }

        /// <summary>
        /// 削除ボタンクリック.
        /// </summary>
        public void btnDelBlkUser_Click()
        {
            BlkUserMng mng = main.getCurBlkUserMng();
            // A block that is still in use cannot be deleted. An error message is shown and
            // nothing else happens.
            if (mng.chkUsed())
            {
                subMessage("E1007_BlkUserUsed", null);
                return;
            }
            // Otherwise the block's title is placed in the query message, and
            // callBack_BtnDelBlkUser is passed to subMessageOC.
            string msg = convMsgIDToString("E3004_BlkUserDelQuery", mng.getBlkUserTitle());
            subMessageOC(msg, callBack_BtnDelBlkUser);
        }

        private void callBack_BtnDelBlkUser()
        {
            // The current manager is looked up again when the callback runs, rather than captured
            // at click time.
            BlkUserMng mng = main.getCurBlkUserMng();

            // delMngで表示の変更は行われないため、行わない.
            main.getListBlkUserMng().delMng(mng, true, false);
        }

        /// <summary>
        /// 閉じるボタンクリック
        /// </summary>
        public void btnCloseBlkUser_Click()
        {
            // Calls editStart on the main manager obtained from the list.
            main.getListBlkUserMng().getMngMain().editStart();
        }

        /// <summary>
        /// タイトル変更ボタンクリック.
        /// </summary>
        public void btnChangeBlkUserTitle_Click()
        {
            BlkUserMng mng = main.getCurBlkUserMng();
            // Guards against the main manager, matching the rename button that showBlkUserInfo
            // disables for it.
            if (mng.getMngType() == ENBlkUserMngType.main)
            {
                return;
            }
            // Opens the input dialog prefilled with the current title, with chkBlkUserTitleChange
            // as its check and btnChangeBlkUserTitle_callback as its result handler.
            DlgInput.dlgShow(getResourceString("Str_DlgBlkUserTitleEdit"), mng.getBlkUserTitle(),
                false, btnChangeBlkUserTitle_callback, chkBlkUserTitleChange);
        }

        /// <summary>
        /// ユーザーブロックタイトルチェック(新規).
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        private bool chkBlkUserTitleNew(string title)
        {
            // The reserved main title is rejected first, then any title already held by a manager
            // in the list. Each rejection shows its own message and returns false.
            if (title == getResourceString("Str_UserBlockTitle_Main"))
            {
                // メインと同じタイトル
                string msg = CommonBlk.convMsgIDToString("E1006_BlkUserNameMain", title);
                CommonBlk.subMessage(msg, null);
                return false;
            }
            // Every manager is compared, including the current one, because a new block must
            // differ from all existing ones.
            foreach (BlkUserMng mng in main.getListBlkUserMng())
            {
                if (title == mng.getBlkUserTitle())
                {
                    // 他のブロックユーザーと同じタイトル
                    string msg = CommonBlk.convMsgIDToString("E1003_BlkUserNameExist", title);
                    CommonBlk.subMessage(msg, null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ユーザーブロックタイトルチェック(変更).
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        private bool chkBlkUserTitleChange(string title)
        {
            if (title == getResourceString("Str_UserBlockTitle_Main"))
            {
                // メインと同じタイトル
                string msg = CommonBlk.convMsgIDToString("E1006_BlkUserNameMain", title);
                CommonBlk.subMessage(msg, null);
                return false;
            }
            // Unlike the new-title check, this skips the current manager, so keeping its own title
            // passes. With the current block titled A and another titled B, entering A returns
            // true and entering B returns false.
            BlkUserMng curBlkUserMng = main.getCurBlkUserMng();
            foreach (BlkUserMng mng in main.getListBlkUserMng())
            {
                if (curBlkUserMng != mng && title == mng.getBlkUserTitle())
                {
                    // 他のブロックユーザーと同じタイトル
                    string msg = CommonBlk.convMsgIDToString("E1003_BlkUserNameExist", title);
                    CommonBlk.subMessage(msg, null);
                    return false;
                }
            }
            return true;
        }

        private void btnChangeBlkUserTitle_callback(string title)
        {
            // setBlkUserTitle stores the title and marks the manager changed. The field is then
            // updated without notify, so inpBlkUserTitle_ValueChanged does not apply the title a
            // second time.
            setBlkUserTitle(title);
            inpBlkUserTitle.SetTextWithoutNotify(title);
        }

        /// <summary>
        /// 新規ボタンクリック.
        /// </summary>
        public void btnNewBlkUser_Click()
        {
            // Starts from an empty title and validates with chkBlkUserTitleNew, which also rejects
            // the current block's title.
            DlgInput.dlgShow(getResourceString("Str_DlgBlkUserTitleNew"), "",
                false, newBlkUserCallback, chkBlkUserTitleNew);
        }

        private void newBlkUserCallback(string newTitle)
        {
            // Creates a program-type manager with the entered title through newMngAndShow.
            main.getListBlkUserMng().newMngAndShow(ENBlkUserMngType.program, "", newTitle);
        }

        /// <summary>
        /// Undoボタンクリック
        /// </summary>
        public void btnUndo_Click()
        {
            // Undo and redo both delegate to CanvMain's shared undo list.
            main.listUndo.undo();
        }

        /// <summary>
        /// Redoボタンクリック
        /// </summary>
        public void btnRedo_Click()
        {
            main.listUndo.redo();
        }

    } // end of class PanelProgTitle
} // end of namespace ProgrammingBlock
