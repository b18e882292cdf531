/*
 * Holds every BlkUserMng of one program together with program-wide data: the header (name, memo,
 * register-comment flag) and one comment per register. The main manager carries the ID "Main";
 * program and common managers carry numbered "P" or "C" IDs. Creating and deleting managers
 * through this class keeps IDs, undo entries, the copy-paste store and the palette display in
 * step. saveAll and loadAll move the header, register comments and each manager through XML.
 * Change tracking combines this list's own flag with the managers' flags.
 */
using ObdeMex;
using System;
using System.Collections.Generic;
using System.Drawing;
using UnityEngine;

namespace ProgrammingBlock
{
    public class ListBlkUserMng : List<BlkUserMng>
    {
        /// <summary>
        /// Prefixes used by newID. setIDMaxPlusOne strips exactly one character before reading the
        /// number, so each prefix must stay one character long.
        /// </summary>
        private const string CProgIDProgram = "P";
        private const string CProgIDCommon = "C";

        private CanvMain main;
        private STProgramHeader programHeader;
        /// <summary>
        /// Sized to the register maximum, not the current count. saveAll writes only the first
        /// numRegCur entries.
        /// </summary>
        private string[] regCmts = new string[Settings.CNumRegMax];
        /// <summary>
        /// One counter serves both P and C IDs, so after P1 the next common manager gets C2.
        /// </summary>
        private int progIDNext = 1;
        /// <summary>
        /// Set by header edits and by adding or deleting managers. Each manager keeps its own flag,
        /// and getChanged checks both.
        /// </summary>
        private bool flgChanged;

        public ListBlkUserMng(CanvMain main)
        {
            this.main = main;
            //プログラムの基本情報設定
            programHeader = new STProgramHeader("", "", Settings.flgRegCmtUseDefault);
        }

        public void newMngMain()
        {
            newMng(ENBlkUserMngType.main, "", "");
        }

        public void addMng(BlkUserMng mng)
        {
            // Adding a second main only shows a message; the manager is still added, and
            // getMngMain returns whichever main comes first in the list.
            if ((getMngMain() != null) && (mng.getMngType() == ENBlkUserMngType.main))
            {
                CommonBlk.subMessage("メインを２個作るのはおかしいぜ");
            }
            base.Add(mng);
        }

        /// <summary>
        /// Linear search by ID. With create set, a missing ID produces a new program-type manager
        /// with that ID and title; loadAll uses this to build a manager for each Program element.
        /// </summary>
        public BlkUserMng getMngByBlkUserID(string id, bool create = false, string title = "")
        {
            foreach (var mng in this)
            {
                if (mng.getBlkUserID() == id)
                {
                    return mng;
                }
            }
            // 見つからない
            if (create)
            {
                // The manager created here is always of program type, so "Main" only triggers a
                // message and creation still goes ahead.
                if (id == "Main")
                {
                    CommonBlk.subMessage("getMngByProgID Somthing Wrong ? ");
                }
                return newMng(ENBlkUserMngType.program, id, title);
            }
            return null;
        }

        /// <summary>
        /// Neither sets the changed flag nor records undo; callers such as newMngAndShow and
        /// newMngFromDtsv do that.
        /// </summary>
        public BlkUserMng newMng(ENBlkUserMngType type, string id, string newTitle)
        {
            BlkUserMng mng = new BlkUserMng(main, type, this, id, newTitle);
            addMng(mng);
            return mng;
        }

        public void delMng(BlkUserMng mng, bool disp, bool noUndo)
        {
            // The main manager is never deleted; the call returns after the message with nothing
            // changed.
            if (mng.getMngType() == ENBlkUserMngType.main)
            {
                CommonBlk.subMessage("delMng Somthing Wrong ? ");
                return;
            }
            // The undo snapshot is taken before clearAll empties the manager. clearAll passes
            // noUndo, so resetting a whole program records no undo entries.
            if (!noUndo)
            {
                CLUndoUnitBlkUserMng undo = new CLUndoUnitBlkUserMng(main, ENUndoBlkUserMngType.delmng, new CLDtsvBlkUserMng(false, mng), null);
                main.listUndo.addUndoUnit(undo);
            }

            //コピー用のユーザプログラムがあったら消す
            main.blksCopyPaste.delMng(mng);

            mng.clearAll(true);

            Remove(mng);
            setChanged();
            // Bulk callers pass disp false so the palette and main view are refreshed once at the
            // end rather than per deletion.
            if (disp)
            {
                main.panelPalet.showBlkUser();
                showInFormMain(false);
            }
        }

        //newBlkUserを作り、それを表示する
        public void newMngAndShow(ENBlkUserMngType type, string id, string newTitle)
        {
            // Snapshot of the manager currently shown, taken before the new one is displayed, so
            // the undo unit holds both the old and the new view.
            CLDtsvBlkUserMng dtsvBef = new CLDtsvBlkUserMng(true, main.getCurBlkUserMng());
            if (type == ENBlkUserMngType.main)
            {
                CommonBlk.subMessage("BlkUserMng.newBlkUser Somthing Wrong ? ");
            }
            {
                BlkUserMng mng = newMng(type, "", newTitle);
                //表示を切り替える
                main.panelPalet.showBlkUser();
                mng.showInForm(false);
                CLUndoUnit undo = new CLUndoUnitBlkUserMng(main, ENUndoBlkUserMngType.newmng, dtsvBef, new CLDtsvBlkUserMng(true, mng));
                main.listUndo.addUndoUnit(undo);
            }
            setChanged();
        }

        /// <summary>
        /// Recreates a manager from saved data with its stored type, ID and title. It refuses and
        /// returns false when that ID already exists, so no two managers share an ID.
        /// </summary>
        public bool newMngFromDtsv(CLDtsvBlkUserMng dtsv)
        {
            if(getMngByBlkUserID(dtsv.header.blkUserID,false,"") != null)
            {
                CommonBlk.debugInternalErr("既存あり");
                return false;
            }
            BlkUserMng mng;
            mng = newMng(dtsv.header.blkUserMngType, dtsv.header.blkUserID, dtsv.header.blkUserTitle);
            mng.recoverFromDtsv(dtsv);
            main.panelPalet.showBlkUser();
            mng.showInForm(false);
            setChanged();
            return true;
        }

        public BlkUserMng getMngMain()
        {
            foreach (var mng in this)
            {
                if (mng.getMngType() == ENBlkUserMngType.main)
                {
                    return mng;
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup from a panel to its manager, compared by reference; returns null when no
        /// manager owns the panel.
        /// </summary>
        public BlkUserMng getMngFromPanel(PanelBlks panel)
        {
            foreach (var mng in this)
            {
                if (mng.getPanelBlks() == panel)
                {
                    return mng;
                }
            }
            return null;
        }

        public void refreshBlksTitleAll()
        {
            foreach (var mng in this)
            {
                mng.refreshBlksTitleAll();
            }
        }

        /// <summary>
        /// Rebuilds the counter so new IDs never reuse loaded ones: with P3 and C7 present,
        /// progIDNext becomes 8. The main manager is skipped because "Main" has no numeric part.
        /// </summary>
        private void setIDMaxPlusOne()
        {
            progIDNext = 1;
            foreach (var mng in this)
            {
                if (mng.getMngType() != ENBlkUserMngType.main)
                {
                    // Convert.ToInt32 throws FormatException if anything but digits follows the
                    // prefix.
                    int id = Convert.ToInt32(mng.getBlkUserID().Substring(1));    // P1とかC12とかの1とか12を切り取っている
                    if (progIDNext <= id)
                    {
                        progIDNext = id + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Every program or common request uses up a number, whether or not the ID is ever used.
        /// Main always gets the fixed ID "Main".
        /// </summary>
        public string newID(ENBlkUserMngType type)
        {
            switch (type)
            {
                case ENBlkUserMngType.main:
                    return "Main";
                case ENBlkUserMngType.program:
                    return CProgIDProgram + Convert.ToString(progIDNext++);
                default:
                    //ENBlkUserMngType.common
                    return CProgIDCommon + Convert.ToString(progIDNext++);
            }
        }

        /// <summary>
        /// Requires a main manager in the list, since the result of getMngMain is used without a
        /// null check.
        /// </summary>
        public void showInFormMain(bool forceRefresh)
        {
            //プログラムヘッダ（名称、メモ、レジスタメモ）も並行して表示させておく
            main.panelMain.panelProgTitle.showProgramHeaderCmts();
            //Main表示
            getMngMain().showInForm(forceRefresh);
        }

        public void setChanged()
        {
            flgChanged = true;
        }

        /// <summary>
        /// Besides this list's own flag, only main and program managers are consulted; common
        /// managers' flags are not read here.
        /// </summary>
        public bool getChanged()
        {
            //変更フラグが立っていたら
            if (flgChanged)
            {
                return true;
            }
            //メインとすべてのプログラムの変更フラグをチェック
            foreach (var mng in this)
            {
                ENBlkUserMngType type = mng.getMngType();
                if (type == ENBlkUserMngType.main || type == ENBlkUserMngType.program)
                {
                    if (mng.getChanged())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears every manager, common ones included.
        /// </summary>
        public void clearChanged()
        {
            flgChanged = false;
            foreach (var mng in this)
            {
                mng.clearChanged();
            }
        }

        /// <summary>
        /// Writes the name, memo and flag, then register comments (only when the flag is on and the
        /// text is non-empty), then each manager in list order. Afterwards everything counts as
        /// unchanged.
        /// </summary>
        public void saveAll(RDWRMain.CLXmlWriter writer)
        {
            writer.writeElement("ProgramsName", programHeader.programName);
            writer.writeElement("ProgramsMemo", programHeader.programMemo);
            writer.writeElement("ProgramsRegCmtUse", programHeader.flgRegCmtUse);
            if (programHeader.flgRegCmtUse)
            {
                for (int i = 0; i < Settings.numRegCur; i++)
                {
                    if (!string.IsNullOrEmpty(regCmts[i]))
                    {
                        writer.writeElement(convRegCmtElmNameIxToStr(i), regCmts[i]);
                    }
                }
            }

            foreach (var mng in this)
            {
                mng.saveMng(writer);
            }

            clearChanged();
        }

        /// <summary>
        /// Reads until the end tag of "Programs". Text nodes are matched to the name of the most
        /// recent start element, so each value lands in the header field or register comment it
        /// sits under.
        /// </summary>
        public void loadAll(RDWRMain.CLXmlReader reader)
        {
            string readerName = "";
            bool flgExit = false;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        readerName = reader.Name;
                        switch (readerName)
                        {
                            case "Program":
                                // The Program element's first attribute is expected to be ID. The
                                // manager is found or created from that value and then reads its
                                // own content from the reader.
                                reader.MoveToFirstAttribute();
                                if (reader.Name != "ID")
                                {
                                    CommonBlk.subMessage("loadMain Somthing Wrong ? ");
                                }
                                BlkUserMng mng = getMngByBlkUserID(reader.Value, true, "");
                                mng.loadMng(reader);
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.Text:
                        switch (readerName)
                        {
                            case "ProgramsName":
                                setProgramName(reader.Value);
                                break;
                            case "ProgramsMemo":
                                setProgramMemo(reader.Value);
                                break;
                            case "ProgramsRegCmtUse":
                                // bool.Parse accepts only "True" or "False", ignoring case; any
                                // other text throws FormatException.
                                setFlgRegCmtUse(bool.Parse(reader.Value));
                                break;
                            default:
                                // Names that are not header fields are tried as register-comment
                                // names; convRegCmtElmNameStrToIx returns -1 for unrelated names,
                                // and those are ignored.
                                int ix = convRegCmtElmNameStrToIx(readerName);
                                if (ix != -1)
                                {
                                    // A comment for a register beyond the current count first
                                    // widens the count to the maximum, so the index falls within
                                    // numRegCur and the comment is written again on the next save.
                                    if (ix >= Settings.numRegCur)
                                    {
                                        main.runMain.setNumRegCur(Settings.CNumRegMax, false);
                                    }
                                    setRegCmt(ix, reader.Value);
                                }
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == "Programs")
                        {
                            flgExit = true;
                        }
                        break;
                }
                if (flgExit)
                {
                    break;
                }
            }
            // Runs after all Program elements are read, so newID continues past the highest loaded
            // number.
            setIDMaxPlusOne();
            clearChanged();
        }

        public void clearAll()
        {
            programHeader = new STProgramHeader("", "", Settings.flgRegCmtUseDefault);
            // Iterates backwards because delMng removes entries from this list during the loop.
            // The main manager is emptied but kept.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                BlkUserMng mng = this[i];
                if (mng.getMngType() == ENBlkUserMngType.main)
                {
                    mng.clearAll(false);
                }
                else
                {
                    delMng(mng, false, true);
                }
            }
            // Panel sizes are recomputed from what remains before scroll positions are reset and
            // main is redrawn.
            setPanelSizeAll();
            resetScrollPanelAll();
            clearRegCmtAll();

            main.panelPalet.showBlkUser();
            showInFormMain(true);
            clearChanged();
        }


        /// <summary>
        /// 全ユーザーブロック群の内で、最大メッシュ座標を取得。
        /// </summary>
        /// <returns></returns>
        public Point getMeshPosMax()
        {
            // Starts at (0,0), so an empty list yields (0,0); each axis takes the largest value
            // over all managers independently.
            Point pos = new Point(0,0);
            foreach (var ublks in this)
            {
                Point p = ublks.getMeshPosMax();
                pos.X = Math.Max(pos.X, p.X);
                pos.Y = Math.Max(pos.Y, p.Y);
            }
            return pos;
        }
        /// <summary>
        /// Highest register number any block in any manager uses, found through blk.getUsedRegMax;
        /// 0 when there are no blocks.
        /// </summary>
        public int getUsedRegMax()
        {
            int regMax = 0;
            foreach (var ublks in this)
            {
                foreach (BlkBase blk in ublks.getListBlocksMain())
                {
                    int usedRegMax = blk.getUsedRegMax();
                    if (usedRegMax > regMax)
                    {
                        regMax = usedRegMax;
                    }
                }
            }
            return regMax;
        }

        //レジスタ使用数に合わせて再設定する
        public void setNumReg()
        {
            foreach (var ublks in this)
            {
                foreach (BlkBase blk in ublks.getListBlocksMain())
                {
                    blk.setCmbNumReg();
                }
            }
        }

        /// <summary>
        /// 作るくパネルサイズを必要に応じて変更する。
        /// </summary>
        public void setPanelSizeAll()
        {
            // Starts from the regular size and grows each axis to fit the furthest block. With a
            // regular size of 20x15 and a block at (24,3), the result is 25x15. The +1 turns the
            // largest position into a count.
            Settings.meshNumCur = Settings.meshNumRegu;
            Point pPosLarge = getMeshPosMax();
            Settings.meshNumCur.X = Math.Max(pPosLarge.X+1, Settings.meshNumCur.X);
            Settings.meshNumCur.Y = Math.Max(pPosLarge.Y+1, Settings.meshNumCur.Y);

            foreach ( var mng in this )
            {
                mng.setPanelSize(true);
            }
        }
        /// <summary>
        /// 作りを、初状態に戻す。
        /// </summary>
        public void resetScrollPanelAll()
        {
            foreach (var mng in this)
            {
                mng.getPanelBlks().resetScrollPanel();
            }
        }

        /// <summary>
        /// More than one manager counts as "has blocks" even if all are empty; otherwise only the
        /// first manager's block count decides.
        /// </summary>
        public bool chkExistBlock() //Mainのブロック数チェック
        {
            if (this.Count > 1)
            {
                return true;
            }
            if (this[0].getListBlocksMain().Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops at the first text block found across all managers; the Toio checks below follow
        /// the same pattern.
        /// </summary>
        public bool chkExistTxtBlock()
        {
            foreach (var mng in this)
            {
                foreach (var blk in mng.getListBlocksMain())
                {
                    if (blk.isTxtBlk())
                    {
                        return true;
                    }
                }
            }
           
            return false;
        }

        public bool chkExistToioBlock()
        {
            foreach (var mng in this)
            {
                foreach (var blk in mng.getListBlocksMain())
                {
                    if (blk.isToioBlk())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        public bool chkExistToioMattBlock()
        {
            foreach (var mng in this)
            {
                foreach (var blk in mng.getListBlocksMain())
                {
                    if (blk.isToioMattBlk())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// レジスタメモ使用フラグを設定する
        /// </summary>
        /// <param name="flg">新フラグ</param>
        public void setFlgRegCmtUse(bool flg)
        {
            // Each header setter does nothing when the value is unchanged. Otherwise it takes a
            // snapshot before the change and another after it through addUndo, so each real edit
            // becomes one undo unit.
            if (programHeader.flgRegCmtUse != flg)
            {
                CLDtsvListBlkUserMng dtsvBef = new CLDtsvListBlkUserMng(this);
                programHeader.flgRegCmtUse = flg;
                setChanged();
                addUndo(dtsvBef);
            }
        }

        /// <summary>
        /// プログラム名を設定する
        /// </summary>
        /// <param name="name">新名称</param>
        public void setProgramName(string name)
        {
            if (programHeader.programName != name)
            {
                CLDtsvListBlkUserMng dtsvBef = new CLDtsvListBlkUserMng(this);
                programHeader.programName = name;
                setChanged();
                addUndo(dtsvBef);
            }
        }

        /// <summary>
        /// プログラムメモを設定する
        /// </summary>
        /// <param name="memo">新メモ</param>
        public void setProgramMemo(string memo)
        {
            if (programHeader.programMemo != memo)
            {
                CLDtsvListBlkUserMng dtsvBef = new CLDtsvListBlkUserMng(this);
                programHeader.programMemo = memo;
                setChanged();
                addUndo(dtsvBef);
            }
        }

        private void addUndo(CLDtsvListBlkUserMng dtsvBef)
        {
            // Pairs the before snapshot with a fresh one of the current state in a single
            // program-level undo unit.
            CLUndoUnit undo = new CLUndoUnitProgram(main, dtsvBef, new CLDtsvListBlkUserMng(this));
            main.listUndo.addUndoUnit(undo);
        }
        /// <summary>
        /// プログラムヘッダを取得する
        /// </summary>
        /// <returns></returns>
        public STProgramHeader getProgramHeader()
        {
            return programHeader;
        }

        /// <summary>
        /// レジスタメモを変換するとき用
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        private static string convRegCmtElmNameIxToStr(int ix)
        {
            return "ProgramsRegCmtStr" + ix.ToString();
        }
        /// <summary>
        /// Inverse of convRegCmtElmNameIxToStr: "ProgramsRegCmtStr12" gives 12, and any other name
        /// gives -1. The prefix followed by non-digits throws FormatException.
        /// </summary>
        public static int convRegCmtElmNameStrToIx(string name)
        {
            if (!name.StartsWith("ProgramsRegCmtStr"))
            {
                return -1;
            }
            return Convert.ToInt32(name.Substring("ProgramsRegCmtStr".Length));
        }


        /// <summary>
        /// レジスタメモをまとめて設定する
        /// </summary>
        /// <param name="cmts"></param>
        public void setRegCmts(string[] cmts)
        {
            // Slots past cmts.Length stay empty, and entries of cmts beyond regCmts.Length are
            // dropped. Each setRegCmt call records its own undo unit.
            clearRegCmtAll();
            for (int i = 0; i < regCmts.Length; i++)
            {
                if (i < cmts.Length)
                {
                    setRegCmt(i, cmts[i]);
                }
            }
        }

        /// <summary>
        /// レジスタメモを取得する
        /// </summary>
        /// <returns></returns>
        public string[] getRegCmts()
        {
            // Returns the array itself, so a caller writing into it changes the stored comments
            // without undo.
            return regCmts;
        }

        /// <summary>
        /// ix must be below CNumRegMax, or the array access throws. An undo unit is recorded on
        /// every call.
        /// </summary>
        public void setRegCmt(int ix, string str)
        {
            CLDtsvListBlkUserMng dtsvBef = new CLDtsvListBlkUserMng(this);
            regCmts[ix] = str;
            addUndo(dtsvBef);
        }


        /// <summary>
        /// レジスタメモをクリアする
        /// </summary>
        public void clearRegCmtAll()
        {
            // Every slot becomes empty rather than null; saveAll skips both alike.
            for (int i = 0; i < regCmts.Length; i++)
            {
                regCmts[i] = "";
            }
        }

        /// <summary>
        /// プログラム名、プログラムメモ、レジスタメモの戻し
        /// </summary>
        /// <param name="dtsv"></param>
        public void recoverHeaderCmts(CLDtsvListBlkUserMng dtsv)
        {
            // Restores from a CLDtsvListBlkUserMng snapshot, the type addUndo records, without
            // adding a new undo unit. The comments are copied into the existing array, so
            // references from getRegCmts stay current.
            programHeader = dtsv.programHeader;
            dtsv.regCmts.CopyTo(regCmts, 0);
            main.panelMain.panelProgTitle.showProgramHeaderCmts();
        }
    }
}
