/*
 * Value-type header of one program, either main or a user block, so plain assignment makes an
 * independent copy that BlkUserMng uses as an undo snapshot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ProgrammingBlock;
using ObdeMex;

namespace ProgrammingBlock
{
    // 1ユーザーブロック、あるいはMainの情報
    public struct STBlkUserMngHeader
    {
        public ENBlkUserMngType blkUserMngType;
        public string blkUserID;
        public string blkUserTitle;
        public string blkUserMemo;
        public bool blkUserFastest;

        public STBlkUserMngHeader(ENBlkUserMngType type, string id, string title, string memo, bool fastest)
        {
            this.blkUserMngType = type;
            this.blkUserID = id;
            this.blkUserTitle = title;
            this.blkUserMemo = memo;
            this.blkUserFastest = fastest;

        }

        /// <summary>
        /// Main always takes its title from the resource Str_UserBlockTitle_Main and ignores the
        /// argument; the memo starts empty and fast-run starts off.
        /// </summary>
        public STBlkUserMngHeader(ENBlkUserMngType type, string id, string title)
        {
            this.blkUserMngType = type;
            this.blkUserID = id;
            if (this.blkUserMngType == ENBlkUserMngType.main)
            {
                this.blkUserTitle = CommonSub.getResourceString("Str_UserBlockTitle_Main");
            }
            else
            {
                this.blkUserTitle = title;
            }
            this.blkUserMemo = "";
            this.blkUserFastest = false;
        }

        // メインのプログラムの場合で一度初期化する場合
        public void initForMain()
        {
            // Type, ID and title are kept; as a struct method, this changes only the variable it
            // is called on.
            this.blkUserMemo = "";
            this.blkUserFastest = false;
        }
    }
}
