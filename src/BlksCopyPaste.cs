/*
 * Clipboard of blocks for copy and paste. copyBlksFrom replaces the held blocks with fresh copies
 * parented to the panelDummyForCopy panel, keeping each original's mesh position. For pasting,
 * chkCopyOK builds an occupancy grid of the current panel, takes the held blocks' bounding box
 * from getRect, and searches the mesh with wrap-around for a top-left cell where the whole group
 * fits inside the mesh and covers no occupied cell. delMng drops held user blocks tied to a
 * manager, and clearAll destroys every held block's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Drawing;

namespace ProgrammingBlock
{
    /// <summary>
    /// コピーペーストのためのブロックリスト
    /// </summary>
    public class BlksCopyPaste : List<BlkBase>
    {
        private CanvMain main;
        /// <summary>
        /// Occupancy grid of the current panel indexed [x, y]; rebuilt by initPanelBlksArray at the
        /// start of each chkCopyOK, and chkCopyOkAt reads it, so it holds no valid data before that
        /// call.
        /// </summary>
        private bool[,] panelBlksArray;
        private PanelBase panelDummyForCopy;

        //---------------------------------------------------
        public BlksCopyPaste(CanvMain main)
        {
            this.main = main;
            // GameObject.Find only finds an active object with exactly this name; if none exists,
            // the GetComponent call throws.
            panelDummyForCopy = GameObject.Find("panelDummyForCopy").GetComponent<PanelBase>();
        }
        /// <summary>
        /// コピーしたブロックが存在するか確認
        /// </summary>
        /// <returns></returns>
        public bool chkCopyExist()
        {
            if (Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// コピーデータを作成
        /// </summary>
        /// <param name="copyFrom">コピー元</param>
        public bool copyBlksFrom(List<BlkBase> copyFrom)
        {
            // An empty source leaves the current clipboard untouched and returns false.
            if (copyFrom.Count == 0)
            {
                return false;
            }

            // Old copies are destroyed before new ones are made, so the clipboard never mixes two
            // copy operations.
            clearAll();
            //copyFrom(全く別のパネルもしくは同じパネルから)
            foreach (BlkBase org in copyFrom)
            {
                BlkBase blk = BlkTypeUtil.newBlock(org.getClassName(), panelDummyForCopy, null, org.getBlkUserMng());
                //新規ブロックに各パラメーターをコピー
                blk.copyBlkBase(org);
                // Keeping the original mesh positions preserves the group's relative layout for
                // getRect and the paste offset.
                blk.setMeshPos(org.getMeshPos());
                Add(blk);
            }

            return true;
        }

        /// <summary>
        /// 「ユーザー」補助ブロックで使用されていたら削除
        /// </summary>
        public void delMng(BlkUserMng mng)
        {
            // Walks backward so RemoveAt does not shift entries not yet visited; only exact
            // BlkUser instances tied to mng are destroyed and removed.
            for (int i = Count - 1; i >= 0; i--)
            {
                BlkBase blk = this[i];
                if (blk.GetType() == typeof(BlkUser))
                {
                    if (blk.getBlkUserMng() == mng)
                    {
                        Object.Destroy(blk.gameObject);
                        RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 全部削除
        /// </summary>
        public void clearAll()
        {
            foreach (BlkBase blk in this)
            {
                Object.Destroy(blk.gameObject);
            }
            Clear();
        }

        /// <summary>
        /// ペーストするブロックのX,Y周囲の幅と高さを取得
        /// </summary>
        public Rectangle getRect()
        {
            if (Count == 0)
            {
                return new Rectangle();
            }

            // Both corners start at the first block and widen; the size counts cells inclusively,
            // e.g. blocks at (2,3) and (5,4) give Rectangle(2, 3, 4, 2). An empty list returns an
            // all-zero rectangle.
            Point from = this[0].getMeshPos();
            Point to = this[0].getMeshPos();
            for (int i = 1; i < Count; i++)
            {
                Point pos = this[i].getMeshPos();
                if (pos.X < from.X)
                {
                    from.X = pos.X;
                }
                if (pos.Y < from.Y)
                {
                    from.Y = pos.Y;
                }
                if (to.X < pos.X)
                {
                    to.X = pos.X;
                }
                if (to.Y < pos.Y)
                {
                    to.Y = pos.Y;
                }
            }
            return new Rectangle(from.X, from.Y, to.X - from.X + 1, to.Y - from.Y + 1);
        }

        /// <summary>
        /// チェック用Arrayを初期化
        /// </summary>
        private void initPanelBlksArray()
        {
            panelBlksArray = new bool[Settings.meshNumCur.X, Settings.meshNumCur.Y];
            foreach (BlkBase blk in main.getCurPanelBlks().listBlocksMain)
            {
                Point pos = blk.getMeshPos();
                panelBlksArray[pos.X, pos.Y] = true;
            }
        }

        /// <summary>
        /// ペースト先でペーストできるか調べる
        /// </summary>
        /// <returns>ペーストできる時T</returns>
        private bool chkCopyOkAt(Point copyPos)
        {
            Rectangle rect = this.getRect();
            //ペースト位置とブロック座標との差
            Point posDiff = copyPos - (Size)rect.Location;
            foreach (BlkBase blk in this)
            {
                Point toPos = blk.getMeshPos() + (Size)posDiff;
                if (panelBlksArray[toPos.X, toPos.Y])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ペースト先の左上を起点に順番に調べる
        /// </summary>
        /// <param name="copyPos">チェックOK時の左上の座標</param>
        public bool chkCopyOK(out Point copyPos)
        {
            // The grid has to be rebuilt first, because chkCopyOkAt tests candidate cells against
            // it.
            initPanelBlksArray();
            Rectangle rect = this.getRect();
            // Search starts at the group's own top-left, then steps through Y and X, each wrapping
            // to 0, until it comes back to the start.
            copyPos = rect.Location;
            int fromX = rect.Location.X;
            int fromY = rect.Location.Y;
            int valX = fromX;
            do
            {
                int valY = fromY;
                do
                {
                    copyPos.X = valX;
                    copyPos.Y = valY;
                    // The bounds test keeps the whole box inside the mesh: with 10 columns and
                    // width 4, valX must be below 7, so the right edge is at most column 9. It is
                    // checked first, so chkCopyOkAt only gets in-range targets.
                    if (valX < Settings.meshNumCur.X - rect.Width + 1 && valY < Settings.meshNumCur.Y - rect.Height + 1 && chkCopyOkAt(copyPos))
                    {
                        return true;
                    }

                    valY++;
                    if (valY >= Settings.meshNumCur.Y)
                    {
                        valY = 0;
                    }
                } while (valY != fromY);
                valX++;
                if (valX >= Settings.meshNumCur.X)
                {
                    valX = 0;
                }
            } while (valX != fromX);
            // No fitting spot found; copyPos is left at the last candidate tried.
            return false;
        }
    }
}
