/*
 * Snapshot records used by undo. CLDtsvBlkBase captures one block's panel ID, mesh position, class
 * name and display data, plus the ID of its manager when it is a BlkUser. CLDtsvBlkUserMng holds a
 * manager's header and, unless header-only, a snapshot of every block in its panel's main list.
 * CLDtsvListBlkUserMng keeps the program header and a copy of the register comments.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ProgrammingBlock
{
    /// <summary>
    /// CL格納用BlkBase
    /// </summary>
    public class CLDtsvBlkBase
    {
        public long idPanelBlk { get; private set; }
        public Point meshPos { get; private set; }
        public string className { get; private set; }
        public STBlkDispData dispData { get; private set; }

        //下の条件以外では""
        //「ユーザー」ならBlkUserMngのID
        public string blkUserMngID { get; private set; }

        //---------------------------------------------------
        public CLDtsvBlkBase(BlkBase blk)
        {
            idPanelBlk = blk.idPanelBlk;
            meshPos = blk.getMeshPos();
            className = blk.getClassName();
            dispData = blk.getBlkDispData();
            // Only BlkUser blocks call getBlkUserMng here, so other block types need no manager to
            // be snapshotted.
            if (blk.getClassName() == nameof(BlkUser))
            {
                blkUserMngID = blk.getBlkUserMng().getBlkUserID();
            }
            else
            {
                blkUserMngID = "";
            }
        }
    }

    /// <summary>
    /// CL格納用BlkUserMng
    /// 「ユーザー」補助ブロック定義
    /// </summary>
    public class CLDtsvBlkUserMng
    {
        public bool flgHeaderOnly { get; private set; }
        public STBlkUserMngHeader header{ get; private set; }
        public List<CLDtsvBlkBase> listDtsvBlkBase{ get; private set; }

        //---------------------------------------------------
        public CLDtsvBlkUserMng(bool flgHeaderOnly, BlkUserMng mng)
        {
            this.flgHeaderOnly = flgHeaderOnly;

            header = mng.getHeader();
            // In header-only mode listDtsvBlkBase stays null, so readers must check flgHeaderOnly
            // before using it.
            if (!flgHeaderOnly)
            {
                listDtsvBlkBase = new List<CLDtsvBlkBase>();
                foreach (BlkBase blk in mng.getPanelBlks().listBlocksMain)
                {
                    listDtsvBlkBase.Add(new CLDtsvBlkBase(blk));
                }
            }
        }

        /// <summary>
        /// Header-only snapshot built straight from a header; listDtsvBlkBase remains null.
        /// </summary>
        public CLDtsvBlkUserMng(STBlkUserMngHeader header)
        {
            flgHeaderOnly = true;

            this.header = header;
        }

        public void clearAll()
        {
            // The flag guard avoids touching the null list of a header-only snapshot; afterwards
            // the list is null in both modes.
            if (!flgHeaderOnly)
            {
                listDtsvBlkBase.Clear();
                listDtsvBlkBase = null;
            }
        }
    }

    /// <summary>
    /// CL格納用ListBlkUserMng
    /// 補助ブロックリスト定義
    /// </summary>
    public class CLDtsvListBlkUserMng
    {
        public STProgramHeader programHeader;
        public string[] regCmts;

        //---------------------------------------------------
        public CLDtsvListBlkUserMng(ListBlkUserMng listMng)
        {
            programHeader = listMng.getProgramHeader();

            // A fresh array of Settings.CNumRegMax entries; CopyTo throws if the source holds
            // more, and slots it does not fill stay null.
            regCmts = new string[Settings.CNumRegMax];
            listMng.getRegCmts().CopyTo(regCmts, 0);
        }
    }
}
