/*
 * Holds the state of one run through the block program laid out on a mesh grid: the previous,
 * current and next block, the step within the current block, the running mode, the fastest flag, a
 * stack of loop blocks and per-position run info. getRunNextSub picks the next block from the grid
 * neighbours of curr, using the prev-to-curr step for straight-ahead moves. When no neighbour is
 * found, it falls back to popping the loop stack. prev and curr are internal fields set outside
 * this class. Both start null, so the first lookup returns the first block on the panel.
 */
using System.Collections.Generic;
using System.Drawing;
using UnityEngine;

namespace ProgrammingBlock
{
    public class RunCtrl
    {
        /// <summary>
        /// Direction asked of getRunNextSub; curdir continues straight ahead, and all tries several
        /// neighbours in a fixed order.
        /// </summary>
        private enum ENRunNextDir
        {
            all,
            left,
            right,
            up,
            down,
            curdir
        };


        // ブロックの実行情報
        private struct STBlkRunInfo
        {
            // 文字列情報
            public string strInfo
            {
                get;
                private set;
            }


            // 整数情報
            public long longInfo
            {
                get;
                private set;
            }

            /// <summary>
            /// Properties have private setters, so stored info is changed by storing a new struct
            /// rather than editing one.
            /// </summary>
            public STBlkRunInfo(string strInfo, long longInfo)
            {
                this.strInfo = strInfo;
                this.longInfo = longInfo;
            }
        }



        internal BlkUserMng mng;
        internal BlkBase prev;           // ひとつ前のブロック
        internal BlkBase next;           // 次のブロック
        internal BlkBase curr;           // いま動かしているブロック
        private ENRunningStepInBlk runningStepInBlk; // ブロック実行中の実行管理変数
        private bool blkUserFastest;      // ブロック実行の最高速が true
        private ENRunningMode runningMode;         // 実行モード

        // ブロックループ用の変数
        private List<BlkBase> listBlkLoop = new List<BlkBase>();

        // ブロックの実行情報
        private Dictionary<Point, STBlkRunInfo> dictBlkInfo = new Dictionary<Point, STBlkRunInfo>();

        public RunCtrl(BlkUserMng mng, ENRunningMode mode, RunCtrl lastCtrl)
        {
            this.mng = mng;

            prev = null;
            curr = null;
            // next is primed with the same block getRunNextSub returns while curr is still null.
            next = getRunFirst(); // ブロックの実行を要求した最初のブロックを探す

            runningStepInBlk = ENRunningStepInBlk.init;

            setRunningMode(mode);  // 実行モード

            // ブロックの最高速フラグ
            if (lastCtrl != null)
            {
                // A fastest flag already set on the previous controller is inherited; otherwise
                // the manager's current setting is used. With no previous controller the flag is
                // false whatever the manager holds.
                if (lastCtrl.blkUserFastest)
                {
                    blkUserFastest = lastCtrl.blkUserFastest;
                }
                else
                {
                    blkUserFastest = mng.getBlkUserFastest();
                }
            }
            else
            {
                blkUserFastest = false;
            }

            // ブロックループ用の変数
            listBlkLoop.Clear();

            // ブロックの実行情報
            dictBlkInfo.Clear();
        }

        public void setRunningMode(ENRunningMode mode)
        {
            runningMode = mode;
        }

        public ENRunningMode getRunningMode()
        {
            return runningMode;
        }

        public ENRunningStepInBlk getRunningStepInBlk()
        {
            return runningStepInBlk;
        }

        public void setRunningStepInBlk(ENRunningStepInBlk step)
        {
            runningStepInBlk = step;
        }

        public bool getBlkUserFastest()
        {
            return blkUserFastest;
        }

        public BlkBase getRunNext()
        {
            return getRunNextSub(ENRunNextDir.curdir);
        }

        public BlkBase getRunNextRight()
        {
            return getRunNextSub(ENRunNextDir.right);
        }

        public BlkBase getRunNextLeft()
        {
            return getRunNextSub(ENRunNextDir.left);
        }

        public BlkBase getRunNextDown()
        {
            return getRunNextSub(ENRunNextDir.down);
        }

        public BlkBase getRunNextUp()
        {
            return getRunNextSub(ENRunNextDir.up);
        }

        private BlkBase getRunNextSub(ENRunNextDir dir)
        {
            // A missing block list ends the lookup with null before any position is read.
            ListBlocksMain list = mng.getListBlocksMain();
            if (list == null)
            {
                return null;
            }

            // 現在無ければ最初に見つかったブロック
            if (curr == null)
            {
                // getRunFirst scans mng.getPanelBlks(), not the list fetched above.
                return getRunFirst();
            }

            BlkBase blk;
            Point currMesh = curr.getMeshPos();
            Point moveDVal = new Point();

            // 移動元情報があれば同方向を見る
            // 動いていない場合は常に dValue は 0
            if (prev != null)
            {
                // moveDVal is the last step taken: prev at (2,3) and curr at (3,3) give (1,0), so
                // straight ahead is (4,3).
                Point prevMesh = prev.getMeshPos();
                moveDVal.X = currMesh.X - prevMesh.X;
                moveDVal.Y = currMesh.Y - prevMesh.Y;
            }

            // 次に繋がっているブロックを調べる
            switch (dir)
            {
                case ENRunNextDir.all:
                    {
                        // 移動元情報があれば同方向へ移動
                        if (prev != null)
                        {
                            // Order of attempts is straight ahead, then right, down, up, left; a
                            // hit equal to prev is skipped so the run does not step back.
                            blk = list.getBlkByMesh(new Point(currMesh.X + moveDVal.X, currMesh.Y + moveDVal.Y));
                            if (blk != null && blk != prev)
                            {
                                return blk;
                            }
                        }

                        // 右
                        blk = list.getBlkByMesh(new Point(currMesh.X + 1, currMesh.Y));
                        if (blk != null && blk != prev)
                        {
                            return blk;
                        }

                        // 下
                        blk = list.getBlkByMesh(new Point(currMesh.X, currMesh.Y + 1));
                        if (blk != null && blk != prev)
                        {
                            return blk;
                        }

                        // 上
                        blk = list.getBlkByMesh(new Point(currMesh.X, currMesh.Y - 1));
                        if (blk != null && blk != prev)
                        {
                            return blk;
                        }

                        // 左
                        blk = list.getBlkByMesh(new Point(currMesh.X - 1, currMesh.Y));
                        if (blk != null && blk != prev)
                        {
                            return blk;
                        }
                    }
                    break;

                case ENRunNextDir.curdir:
                    {
                        // 移動元情報があれば同方向を見る
                        if (prev != null)
                        {
                            // With prev known, only the straight-ahead cell is tried and no turn
                            // is taken; with no prev, the first move goes right.
                            blk = list.getBlkByMesh(new Point(currMesh.X + moveDVal.X, currMesh.Y + moveDVal.Y));
                            if (blk != null && blk != prev)
                            {
                                return blk;
                            }
                        }
                        else
                        {
                            blk = list.getBlkByMesh(new Point(currMesh.X + 1, currMesh.Y));
                            if (blk != null && blk != prev)
                            {
                                return blk;
                            }
                        }
                    }
                    break;
                case ENRunNextDir.left:
                    {
                        // The explicit direction cases do not exclude prev, so a block that picks
                        // a side can send the run back to where it came from.
                        blk = list.getBlkByMesh(new Point(currMesh.X - 1, currMesh.Y));
                        if (blk != null)
                        {
                            return blk;
                        }
                    }
                    break;
                case ENRunNextDir.right:
                    {
                        blk = list.getBlkByMesh(new Point(currMesh.X + 1, currMesh.Y));
                        if (blk != null)
                        {
                            return blk;
                        }
                    }
                    break;
                case ENRunNextDir.up:
                    {
                        blk = list.getBlkByMesh(new Point(currMesh.X, currMesh.Y - 1));
                        if (blk != null)
                        {
                            return blk;
                        }
                    }
                    break;
                case ENRunNextDir.down:
                    {
                        blk = list.getBlkByMesh(new Point(currMesh.X, currMesh.Y + 1));
                        if (blk != null)
                        {
                            return blk;
                        }
                    }
                    break;

            }

            // ループブロックから 1 つ取る
            blk = popListBlkLoop();

            return blk;
        }

        public BlkBase getRunFirst()
        {
            // The outer loop bound uses X and the inner Y, with the point built as (x, y); a
            // change to one side must keep all three consistent.
            Point mesh = mng.getPanelBlks().getMeshNum();
            // Scans column by column, so the smallest x wins before y: blocks at (1,0) and (0,5)
            // return (0,5). An empty grid, or one of zero size, gives null.
            for (int x = 0; x < mesh.X; x++)
            {
                for (int y = 0; y < mesh.Y; y++)
                {
                    BlkBase blk = mng.getPanelBlks().getBlkByMesh(new Point(x, y));
                    if (blk != null)
                    {
                        return blk;
                    }
                }
            }

            return null;
        }

        public void pushListBlkLoop(BlkBase blk)
        {
            listBlkLoop.Add(blk);
        }

        public BlkBase popListBlkLoop()
        {
            // Takes from the end of the list, so the block pushed last comes back first.
            int cnt = listBlkLoop.Count;

            if (cnt == 0)
            {
                return null;
            }

            // 最後のブロックを返す
            BlkBase blk = listBlkLoop[cnt - 1];

            // 最後のブロックを削除する
            listBlkLoop.RemoveAt(cnt - 1);

            return blk;
        }

        /// <summary>
        /// Empties the loop stack and info dictionary but keeps prev, curr, next, mode and flags;
        /// ListRunCtrl.clear calls it before dropping controllers.
        /// </summary>
        public void clearList()
        {
            // ブロックループ用の変数
            listBlkLoop.Clear();

            // ブロックの実行情報
            dictBlkInfo.Clear();
        }

        private void setBlkInfo(BlkBase blk, STBlkRunInfo info)
        {
            // Info is keyed by the block's mesh position, not by the block object, so another
            // block placed at the same cell reads the stored info, and a block whose position
            // changes no longer finds it.
            Point point = blk.getMeshPos();

            if (dictBlkInfo.ContainsKey(point))
            {
                dictBlkInfo[point] = info;
            }
            else
            {
                dictBlkInfo.Add(point, info);
            }
        }

        public void setBlkInfo(BlkBase blk, string str)
        {
            // The number is stored as 0, overwriting any value set earlier for this position.
            setBlkInfo(blk, new STBlkRunInfo(str, 0));
        }

        public void setBlkInfo(BlkBase blk, string str, long num)
        {
            setBlkInfo(blk, new STBlkRunInfo(str, num));
        }

        private STBlkRunInfo getBlkInfo(BlkBase blk)
        {
            // An unknown position yields an empty string and 0, so callers cannot tell a missing
            // entry from one stored with those values.
            if (dictBlkInfo.TryGetValue(blk.getMeshPos(), out STBlkRunInfo info))
            {
                return info;
            }
            else
            {
                return new STBlkRunInfo("", 0);
            }
        }

        public string getBlkInfoString(BlkBase blk)
        {
            return getBlkInfo(blk).strInfo;
        }

        public long getBlkInfoLong(BlkBase blk)
        {
            return getBlkInfo(blk).longInfo;
        }
    }
}
