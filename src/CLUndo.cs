/*
 * Undo and redo history for the block editor. Each CLUndoUnit subclass stores before and after
 * snapshots of one kind of change and replays one side of it against whatever panel or manager
 * list CanvMain holds at that moment. The changes are a block's display data; adding, deleting or
 * moving a block; creating, deleting, editing or switching a user block manager; and the program
 * header and comments. A CLUndo groups units into one user action, undone last to first and redone
 * first to last, stopping at the first unit that fails. CLListUndo holds the actions, with
 * curUndoPos marking the last applied one. A new action drops every redo entry above it, and any
 * failed replay clears the whole history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
    //--------------------------------------------
    //格納するunit
    public abstract class CLUndoUnit
    {
        /// <summary>
        /// Editor root used at replay time, so units act on the panel or manager list that is
        /// current when undo or redo runs.
        /// </summary>
        protected CanvMain main;

        public CLUndoUnit(CanvMain main)
        {
            this.main = main;
        }

        /// <summary>
        /// 戻す
        /// </summary>
        public abstract bool undo();

        /// <summary>
        /// 戻した後やり直す
        /// </summary>
        public abstract bool redo();

        /// <summary>
        /// ブロック複数の操作オブジェクトを削除
        /// </summary>
        public virtual void clearAll()
        {
            //NOP
        }
    }

    /// <summary>
    /// ブロック描画設定を戻す
    /// </summary>
    public class CLUndoUnitBlkDisp : CLUndoUnit
    {
        /// <summary>
        /// Block is found again by this ID on every replay instead of holding the block object.
        /// </summary>
        private long idPanelBlk;
        /// <summary>
        /// Compared with the found block's class name so the data is only applied to a block of the
        /// same class.
        /// </summary>
        private string blkName;
        private STBlkDispData dtsvBefore;
        private STBlkDispData dtsvAfter;

        //---------------------------------------------------
        public CLUndoUnitBlkDisp(CanvMain main, long id, string name, STBlkDispData before, STBlkDispData after) : base(main)
        {
            idPanelBlk = id;
            blkName = name;
            dtsvBefore = before;
            dtsvAfter = after;
        }

        public override bool undo()
        {
            return recoverBlkDispData(dtsvBefore);
        }

        public override bool redo()
        {
            return recoverBlkDispData(dtsvAfter);
        }

        private bool recoverBlkDispData(STBlkDispData data)
        {
            // A missing block or a class mismatch fails with an internal error; the false result
            // makes CLListUndo clear the whole history.
            BlkBase blk = main.getCurPanelBlks().getBlkByID(idPanelBlk);
            if (blk == null || blk.getClassName() != blkName)
            {
                CommonBlk.showInternalErr("UNDO");
                return false;
            }

            // After setting the data, the panel's display state is cleared, the view scrolls to
            // the block and the block shows its data, so the restored values are visible.
            blk.setBlkDispDataAll(data);
            main.getCurPanelBlks().clearDispAll();
            main.getCurPanelBlks().scrollToBlk(blk);
            blk.showBlkBaseData();
            return true;
        }
    }

    /// <summary>
    /// パネル内ブロック操作
    /// </summary>
    public class CLUndoUnitBlkProc : CLUndoUnit
    {
        /// <summary>
        /// Decides which snapshots are read: add uses dtsvAft, del uses dtsvBef, and move uses both
        /// (one side's ID for lookup, the other side's position).
        /// </summary>
        private ENUndoBlkProcType undoType;

        //ブロック追加時はnull
        private CLDtsvBlkBase dtsvBef;

        private CLDtsvBlkBase dtsvAft;

        //---------------------------------------------------
        public CLUndoUnitBlkProc(CanvMain main, ENUndoBlkProcType type, CLDtsvBlkBase bef, CLDtsvBlkBase aft) : base(main)
        {
            undoType = type;
            dtsvBef = bef;
            dtsvAft = aft;
        }

        public override bool undo()
        {
            PanelBlks panel = main.getCurPanelBlks();
            ListBlocksMain listBlks = panel.listBlocksMain;
            BlkBase blk = null;
            switch (undoType)
            {
                case ENUndoBlkProcType.add:
                    // Undoing an add deletes the created block, found by the after-snapshot's ID
                    // and checked against its class.
                    blk = panel.getBlkByID(dtsvAft.idPanelBlk);
                    if (blk == null ||
                        blk.getClassName() != dtsvAft.className)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    panel.scrollToBlk(blk);
                    // Scrolls to the block before deleting it, then clears the display state
                    // because the block is gone.
                    listBlks.delBlk(blk);
                    panel.clearDispAll();
                    break;

                case ENUndoBlkProcType.del:
                    // Undoing a delete rebuilds the block from the before-snapshot; a null result
                    // counts as failure.
                    blk = listBlks.newBlkFromDtsv(dtsvBef);
                    if (blk == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    panel.scrollToBlk(blk);
                    break;

                case ENUndoBlkProcType.move:
                    blk = panel.getBlkByID(dtsvAft.idPanelBlk);
                    if (blk == null ||
                        blk.getClassName() != dtsvAft.className)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    // Only the position is put back, taken from the before-snapshot.
                    blk.setMeshPosSize(dtsvBef.meshPos);
                    panel.scrollToBlk(blk);
                    break;
            }
            return true;
        }

        public override bool redo()
        {
            PanelBlks panel = main.getCurPanelBlks();
            ListBlocksMain listBlks = panel.listBlocksMain;
            BlkBase blk = null;
            switch (undoType)
            {
                case ENUndoBlkProcType.add:
                    // Redoing an add rebuilds the block from the after-snapshot, mirroring the
                    // undo of a delete.
                    blk = listBlks.newBlkFromDtsv(dtsvAft);
                    if (blk == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    panel.scrollToBlk(blk);
                    break;

                case ENUndoBlkProcType.del:
                    // Redoing a delete looks the block up by the before-snapshot's ID, so it only
                    // finds the block rebuilt by undo if that block carries the same ID.
                    blk = panel.getBlkByID(dtsvBef.idPanelBlk);
                    if (blk == null ||
                        blk.getClassName() != dtsvBef.className)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    panel.scrollToBlk(blk);
                    listBlks.delBlk(blk);
                    panel.clearDispAll();
                    break;

                case ENUndoBlkProcType.move:
                    blk = panel.getBlkByID(dtsvBef.idPanelBlk);
                    if (blk == null ||
                        blk.getClassName() != dtsvBef.className)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    // Lookup here uses dtsvBef while undo uses dtsvAft, so both snapshots of a
                    // move must name the same block.
                    blk.setMeshPosSize(dtsvAft.meshPos);
                    panel.scrollToBlk(blk);
                    break;
            }

            return true;
        }
    }

    /// <summary>
    /// ユーザーブロック処理
    /// </summary>
    public class CLUndoUnitBlkUserMng : CLUndoUnit
    {
        private ENUndoBlkUserMngType undoType;

        //追加時のbefは、追加前に表示していたマネージャ
        private CLDtsvBlkUserMng dtsvBef;

        //削除時はaftをnull
        private CLDtsvBlkUserMng dtsvAft;

        //---------------------------------------------------
        public CLUndoUnitBlkUserMng(CanvMain main, ENUndoBlkUserMngType type, CLDtsvBlkUserMng bef, CLDtsvBlkUserMng aft) : base(main)
        {
            undoType = type;
            dtsvBef = bef;
            dtsvAft = aft;
        }

        public override bool undo()
        {
            ListBlkUserMng list = main.getListBlkUserMng();
            BlkUserMng mng = null;
            switch (undoType)
            {
                // Undoing a creation deletes the new manager, then shows the manager that was on
                // display before it; both lookups go by header.blkUserID.
                case ENUndoBlkUserMngType.newmng:
                    mng = list.getMngByBlkUserID(dtsvAft.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    // Deletion happens before the previous manager is looked up, so if that lookup
                    // fails the new manager is already gone when false is returned.
                    list.delMng(mng, true, true);
                    mng = list.getMngByBlkUserID(dtsvBef.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    mng.showInForm();
                    break;

                case ENUndoBlkUserMngType.delmng:
                    // Undoing a deletion rebuilds the manager from dtsvBef; a false result is
                    // passed straight up.
                    if (!list.newMngFromDtsv(dtsvBef))
                        return false;

                    break;


                case ENUndoBlkUserMngType.headerchange:
                    mng = list.getMngByBlkUserID(dtsvAft.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    // A header change is undone by restoring the before-snapshot into the manager
                    // found through the after header's ID.
                    mng.recoverFromDtsv(dtsvBef);
                    break;

                case ENUndoBlkUserMngType.switchmng:
                    // Switching is undone just by showing the manager shown before; nothing is
                    // deleted or rebuilt.
                    mng = list.getMngByBlkUserID(dtsvBef.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    mng.showInForm();
                    break;
            }

            return true;
        }

        public override bool redo()
        {
            ListBlkUserMng list = main.getListBlkUserMng();
            BlkUserMng mng = null;
            switch (undoType)
            {
                case ENUndoBlkUserMngType.newmng:
                    // Redoing a creation rebuilds the manager from dtsvAft.
                    if (!list.newMngFromDtsv(dtsvAft))
                        return false;

                    break;

                case ENUndoBlkUserMngType.delmng:
                    // Redoing a deletion finds the manager by the before header's ID and deletes
                    // it again with the same arguments used when undoing a creation.
                    mng = list.getMngByBlkUserID(dtsvBef.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    list.delMng(mng, true, true);
                    break;

                case ENUndoBlkUserMngType.headerchange:
                    mng = list.getMngByBlkUserID(dtsvBef.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    mng.recoverFromDtsv(dtsvAft);
                    break;

                case ENUndoBlkUserMngType.switchmng:
                    mng = list.getMngByBlkUserID(dtsvAft.header.blkUserID);
                    if (mng == null)
                    {
                        CommonBlk.debugInternalErr("UNDO");
                        return false;
                    }
                    mng.showInForm();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Releases the block lists held by both snapshots and drops them; after this the unit can
        /// no longer be replayed, which is why it runs as the unit leaves the history.
        /// </summary>
        public override void clearAll()
        {
            base.clearAll();
            // Either side may be null, such as the after side of a deletion, hence the checks.
            if(dtsvBef!=null)
            {
                dtsvBef.clearAll();
                dtsvBef = null;
            }
            if (dtsvAft != null)
            {
                dtsvAft.clearAll();
                dtsvAft = null;
            }
        }
    }

    /// <summary>
    /// ユーザープログラム処理
    /// </summary>
    public class CLUndoUnitProgram : CLUndoUnit
    {
        /// <summary>
        /// Snapshots of the program header and register comments; undo and redo each restore one of
        /// them and always report success.
        /// </summary>
        private CLDtsvListBlkUserMng dtsvBef;
        private CLDtsvListBlkUserMng dtsvAft;

        //---------------------------------------------------
        public CLUndoUnitProgram(CanvMain main, CLDtsvListBlkUserMng bef, CLDtsvListBlkUserMng aft) : base(main)
        {
            dtsvBef = bef;
            dtsvAft = aft;
        }

        public override bool undo()
        {
            ListBlkUserMng list = main.getListBlkUserMng();
            list.recoverHeaderCmts(dtsvBef);
            return true;
        }

        public override bool redo()
        {
            ListBlkUserMng list = main.getListBlkUserMng();
            list.recoverHeaderCmts(dtsvAft);
            return true;
        }
    }

    //---------------------------------------------------
    //格納する変更リスト（複数セットで１つの動作になる）
    public class CLUndo : List<CLUndoUnit>
    {
        private CanvMain main;

        public CLUndo(CanvMain main)
        {
            this.main = main;
        }

        /// <summary>
        /// Units are unwound in the reverse of their recorded order; the first failure stops the
        /// rest and returns false.
        /// </summary>
        public bool undo()
        {
            //末端から処理
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (!this[i].undo())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replays in recorded order; a failing unit leaves the earlier units applied and returns
        /// false.
        /// </summary>
        public bool redo()
        {
            //先頭から処理
            for (int i = 0; i < this.Count; i++)
            {
                if (!this[i].redo())
                    return false;
            }
            return true;
        }

        public void addUnit(CLUndoUnit unit)
        {
            this.Add(unit);
        }

        /// <summary>
        /// Lets each unit release its snapshots before the list is emptied.
        /// </summary>
        public void clearAll()
        {
            foreach (CLUndoUnit unit in this)
            {
                unit.clearAll();
            }
            Clear();
        }
    }

    //---------------------------------------------------
    public class CLListUndo : List<CLUndo>
    {
        /// <summary>
        /// Index of the last applied action: -1 when nothing can be undone, Count - 1 when nothing
        /// can be redone; e.g. with 3 actions and position 1, undo replays index 1 and redo index
        /// 2.
        /// </summary>
        public int curUndoPos { get; private set; }
        private CanvMain main;

        public CLListUndo(CanvMain main)
        {
            this.main = main;
            curUndoPos = -1;
        }

        /// <summary>
        /// 1つ戻せるかをチェック
        /// </summary>
        public bool chkCanUndo()
        {
            if (this.Count > 0 && curUndoPos >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 1つやり直せるかをチェック
        /// </summary>
        public bool chkCanRedo()
        {
            // The next redo target is the entry just above curUndoPos.
            int redoPos = curUndoPos + 1;
            if (this.Count > 0 && redoPos < this.Count)
            {
                return true;
            }
            return false;
        }

        public bool undo()
        {
            // With nothing to undo it only beeps and returns true, so an empty history is not
            // treated as a failure.
            if (Count == 0 || curUndoPos < 0)
            {
                CommonBlk.soundCommonBeep();
                return true;
            }
            // On success the pointer moves down one; on failure the whole history is cleared,
            // since the editor may no longer match any recorded state.
            bool result = this[curUndoPos].undo();
            if (result)
            {
                curUndoPos--;
            }
            else
            {
                //もどせない場合もあるかも
                clearAll();
            }
            // Refreshes the undo and redo buttons after every outcome, including a cleared
            // history.
            main.panelMain.panelProgTitle.enableBtnUndo();
            return result;
        }

        public bool redo()
        {
            int redoPos = curUndoPos + 1;
            if (Count == 0 || redoPos >= Count)
            {
                CommonBlk.soundCommonBeep();
                return true;
            }
            // Example: 3 actions with curUndoPos 1 redo index 2 and move the pointer to 2.
            bool result = this[redoPos].redo();
            if (result)
            {
                curUndoPos++;
            }
            else
            {
                //もどせない場合もあるかも
                clearAll();
            }
            main.panelMain.panelProgTitle.enableBtnUndo();
            return result;
        }

        public void addUndo(CLUndo undo)
        {
            // Empty actions are reported as internal errors and never recorded.
            if (undo.Count == 0)
            {
                CommonBlk.debugInternalErr("UNDO");
                return;
            }

            //未実施の履歴を削除
            for (int i = Count - 1; i > curUndoPos; i--)
            {
                this[i].clearAll();
                RemoveAt(i);
            }

            // With 4 entries and curUndoPos 1, the loop above released and removed indices 3 and
            // 2, so the new action lands at index 2 and becomes the pointer.
            Add(undo);
            curUndoPos = Count - 1;
            main.panelMain.panelProgTitle.enableBtnUndo();
        }

        /// <summary>
        /// Wraps a single unit in its own action so it undoes as one step.
        /// </summary>
        public void addUndoUnit(CLUndoUnit unit)
        {
            CLUndo undo = new CLUndo(main);
            undo.addUnit(unit);
            addUndo(undo);
        }

        /// <summary>
        /// Releases every action's snapshots and resets the pointer to -1, so neither undo nor redo
        /// is available afterwards.
        /// </summary>
        public void clearAll()
        {
            foreach (CLUndo undo in this)
            {
                undo.clearAll();
            }
            Clear();
            curUndoPos = -1;
            main.panelMain.panelProgTitle.enableBtnUndo();
        }
    }
}
