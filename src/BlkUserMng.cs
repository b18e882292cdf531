/*
 * Manages one program, either the main program or one user block, keeping its header values, its
 * block panel and a flag for unsaved edits. The constructor creates the PanelBlks and fills the
 * header, taking a fresh ID from the shared ListBlkUserMng when none is given. Each header setter
 * keeps a copy of the old header and pushes a before-and-after undo unit onto main.listUndo. Title
 * changes and recovery walk every manager in the shared list, and also the palette, to relabel
 * BlkUser blocks that point at this manager. saveMng and loadMng write and read one Program XML
 * element, and saving clears the edited flag.
 */
using System;
using System.Xml;
using System.Drawing;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ProgrammingBlock;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkUserMng
    {
        /// <summary>
        /// Shared list of all managers; newID, refreshBlksTitleAll and chkUsed all scan it.
        /// </summary>
        private ListBlkUserMng listBlkUserMng;          // list自体情報
        private PanelBlks panelBlks;                    // 情報保持、表示（破棄する）

        private CanvMain main;

        /// <summary>
        /// Set by callers through setChanged; cleared on construction, by clearAll and after
        /// saveMng.
        /// </summary>
        private bool flgChanged;                               // プログラムが編集された

        // ファイル保存する
        private STBlkUserMngHeader header;

        public BlkUserMng(CanvMain main, ENBlkUserMngType type, ListBlkUserMng list, string id, string title)
        {
            this.listBlkUserMng = list;
            this.main = main;
            this.panelBlks = PanelBlks.createPanelBlks(this, main);

            if (id == "")
            {
                id = listBlkUserMng.newID(type);        // ID無しの場合は新規にして、型で始まる最大値に＋１する
            }

            // With the three-argument header constructor, a main-type manager ignores the given
            // title and takes a resource string; the memo starts empty and fastest starts false.
            header = new STBlkUserMngHeader(type, id, title);

            clearChanged();
        }

        public ENBlkUserMngType getMngType()
        {
            return header.blkUserMngType;
        }

        public string getBlkUserID()
        {
            return header.blkUserID;
        }

        public PanelBlks getPanelBlks()
        {
            return panelBlks;
        }

        public void setBlkUserFastest(bool flg)
        {
            // STBlkUserMngHeader is a struct, so this assignment copies every field; the edit to
            // header that follows leaves headerBef holding the old values for undo.
            STBlkUserMngHeader headerBef = header;

            header.blkUserFastest = flg;

            addHeaderUndo(headerBef);
        }

        public bool getBlkUserFastest()
        {
            return header.blkUserFastest;
        }

        public void setBlkUserTitle(string title)
        {
            STBlkUserMngHeader headerBef = header;

            header.blkUserTitle = title;
            refreshBlksTitleAll();

            addHeaderUndo(headerBef);
        }
        public string getBlkUserTitle()
        {
            return header.blkUserTitle;
        }

        public void setBlkUserMemo(string memo)
        {
            STBlkUserMngHeader headerBef = header;

            header.blkUserMemo = memo;

            addHeaderUndo(headerBef);
        }
        public string getBlkUserMemo()
        {
            return header.blkUserMemo;
        }

        public STBlkUserMngHeader getHeader()
        {
            return header;
        }

        /// <summary>
        /// Must run after the field is changed, because the after snapshot is built from the
        /// current header. The unit is tagged headerchange.
        /// </summary>
        private void addHeaderUndo(STBlkUserMngHeader headerBef)
        {
            CLDtsvBlkUserMng dtsvBef = new CLDtsvBlkUserMng(headerBef);
            CLDtsvBlkUserMng dtsvAft = new CLDtsvBlkUserMng(header);
            CLUndoUnit undo = new CLUndoUnitBlkUserMng(main, ENUndoBlkUserMngType.headerchange, dtsvBef, dtsvAft);
            main.listUndo.addUndoUnit(undo);
        }

        public ListBlocksMain getListBlocksMain()
        {
            return getPanelBlks().listBlocksMain;
        }

        public void clearAll(bool forDelete)
        {

            // Only the main program has its memo and fast-run flag reset; a user block keeps its
            // whole header.
            if (getMngType() == ENBlkUserMngType.main)
            {
                // header is a field, so this struct method changes it in place rather than
                // changing a copy.
                header.initForMain();
            }

            panelBlks.clearAll();

            if (forDelete)
            {
                // Unity destroys the object at the end of the frame, while panelBlks still refers
                // to it afterwards.
                UnityEngine.Object.Destroy(panelBlks.gameObject);   // ゲームオブジェクトを削除
            }

            clearChanged();
        }

        public void showInForm(bool forceRefresh = false)
        {
            main.setCurBlkUserMng(this, forceRefresh);
        }

        public void editStart()
        {
            // メイン画面で現在編集中のINFOか（自身と合っているか）
            BlkUserMng mngCurBef = main.getCurBlkUserMng();
            if ((mngCurBef.getMngType() != ENBlkUserMngType.main) && (this == mngCurBef))
            {
                return;     // INFO=Mainなら自身が非選択でも表示切り替えする／メインでなく既に表示はしていたら自身（再表示していたので何もしない）
            }

            // Snapshots of the manager shown before and after the switch form one switchmng undo
            // unit, so the switch itself becomes an undoable step.
            CLDtsvBlkUserMng dtsvBef = new CLDtsvBlkUserMng(true, mngCurBef);

            showInForm(true);

            CLDtsvBlkUserMng dtsvAft = new CLDtsvBlkUserMng(true, main.getCurBlkUserMng());
            CLUndoUnitBlkUserMng undo = new CLUndoUnitBlkUserMng(main, ENUndoBlkUserMngType.switchmng, dtsvBef, dtsvAft);
            main.listUndo.addUndoUnit(undo);

        }

        public void refreshBlksTitleAll()
        {

            // Includes this manager itself, so a user block that calls itself is relabelled too.
            foreach (BlkUserMng mng in listBlkUserMng)
            {
                foreach (BlkBase blk in mng.getListBlocksMain())
                {
                    // Uses an exact type comparison, so a class derived from BlkUser would not be
                    // matched.
                    if (blk.GetType() == typeof(BlkUser))
                    {
                        if (blk.getBlkUserMng() == this)  // このユーザーブロックを呼ぶブロック
                        {
                            blk.lblTitle.GetComponent<Text>().text = getBlkUserTitle();
                        }
                    }
                }
            }

            // パレットのBlkUserも書き換え
            foreach (BlkBase blk in main.panelPalet.getListBlocksPalet())
            {
                if (blk.GetType() == typeof(BlkUser))
                {
                    if (blk.getBlkUserMng() == this)  // このユーザーブロックを呼ぶブロック
                    {
                        blk.lblTitle.GetComponent<Text>().text = getBlkUserTitle();
                    }
                }
            }
        }

        public void setChanged()
        {
            flgChanged = true;
        }

        public void clearChanged()
        {
            flgChanged = false;
        }

        public bool getChanged()
        {
            return flgChanged;
        }

        public Point getMeshPosMax()
        {
            // Takes the largest X and the largest Y separately, so the result may not be any
            // block's position: blocks at (3,1) and (1,5) give (3,5). An empty panel gives (0,0).
            Point pos = new Point(0, 0);


            foreach (BlkBase blk in panelBlks.listBlocksMain)
            {
                Point posBlk = blk.getMeshPos();
                pos.X = Math.Max(pos.X, posBlk.X);
                pos.Y = Math.Max(pos.Y, posBlk.Y);
            }

            return pos;
        }

        public void setPanelSize(bool redrawBlks)
        {
            panelBlks.setMeshNumSize(redrawBlks);
        }

        // ユーザーブロックマネージャのDTSVからリカバリする
        public void recoverFromDtsv(CLDtsvBlkUserMng dtsv)
        {
            // The whole header is replaced, type and ID included.
            this.header = dtsv.header;

            // Blocks and comments are rebuilt only when the snapshot holds more than the header.
            if (!dtsv.flgHeaderOnly)
            {
                panelBlks.recoverBlksAndComments(dtsv);
            }

            // Refreshes the main screen's header display, then the titles on every BlkUser block
            // that points here.
            main.refreshCurBlkUserMngHeader();
            refreshBlksTitleAll();
        }

        public bool chkUsed()
        {
            // Looks only in other managers, so a user block that calls only itself counts as
            // unused; returns at the first reference found.
            foreach (BlkUserMng mng in listBlkUserMng)
            {
                if (mng != this)
                {
                    foreach (BlkBase blk in mng.getListBlocksMain())
                    {
                        if (blk.GetType() == typeof(BlkUser))
                        {
                            if (blk.getBlkUserMng() == this)  // このユーザーブロックを呼ぶブロック
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public void saveMng(RDWRMain.CLXmlWriter writer)
        {
            ListBlocksMain listBlocksMain = getListBlocksMain();

            // MainとUserメインで異なる
            if (getMngType() == ENBlkUserMngType.main)
            {
                writer.startElement("Program", "ID", "Main", "", "");
            }
            else
            {
                writer.startElement("Program", "ID", getBlkUserID(), "", "");
            }

            writer.writeElement("ProgramTitle", getBlkUserTitle());
            writer.writeElement("ProgramMemo", getBlkUserMemo());
            writer.writeElement("ProgramRunFastest", getBlkUserFastest());

            listBlocksMain.saveAll(writer);
            writer.endElement();

            // Saving marks the point with no unsaved edits.
            clearChanged();
        }

        // プログラムファイル読み込み
        public void loadMng(RDWRMain.CLXmlReader reader)
        {
            // Reads forward until the end tag of Program, so the reader must be positioned inside
            // that element; unlisted elements are ignored.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    ListBlocksMain listBlocksMain = getListBlocksMain();

                    switch (reader.Name)
                    {
                        case "ProgramTitle":
                            if (getMngType() == ENBlkUserMngType.main)  // メインプログラムはタイトル無し
                            {
                                // continue jumps to the next Read of the while loop, not just out
                                // of the switch.
                                continue;
                            }
                            // Goes through the setter, so each loaded title also records a header
                            // undo unit and relabels BlkUser blocks.
                            setBlkUserTitle(reader.getElementValue());
                            break;
                        case "ProgramMemo":
                            if (getMngType() == ENBlkUserMngType.main)  // メインプログラムはメモ無し
                            {
                                continue;
                            }
                            setBlkUserMemo(reader.getElementValue());
                            break;
                        case "ProgramRunFastest":
                            // bool.Parse accepts only True or False, case-insensitively; any other
                            // text throws FormatException.
                            setBlkUserFastest(bool.Parse(reader.getElementValue()));
                            break;
                        case "Block":
                            // The block element's first attribute is expected to be BlockType; a
                            // mismatch only shows a message, and reading goes on with whatever
                            // attribute is current.
                            reader.MoveToFirstAttribute();
                            if (reader.Name != "BlockType")
                            {
                                CommonBlk.subMessage("loadProgram Somthing Wrong ? ", null);
                            }
                            string blockType = reader.Value;

                            string id = "";
                            // Only BlkUser blocks carry a second attribute, ID, naming the manager
                            // they call; other blocks pass an empty ID.
                            if (blockType == typeof(BlkUser).Name)
                            {
                                reader.MoveToNextAttribute();
                                if (reader.Name != "ID")
                                {
                                    CommonBlk.subMessage("loadProgram Somthing Wrong ? 3", null);
                                }
                                id = reader.Value;
                            }

                            // Hands the same reader on to loadBlocks together with the type name
                            // and ID.
                            listBlocksMain.loadBlocks(reader, blockType, id);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "Program")
                    {
                        break;
                    }
                }
            }
        }
    }
}
