/*
 * Helper block that stands for a user-defined block. Awake sets its icon and slow run speed, Start
 * takes its title from its BlkUserMng, only the title label is drawn, and running it directly is
 * reported as an internal error.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    /// <summary>
    /// 「ユーザー」補助ブロック
    /// </summary>
    public class BlkUser : BlkBase
    {
        //---------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconBlkUser");
            blockRunSpeed = ENBlockRunSpeed.slow;
        }
        protected override void Start()
        {
            base.Start();
            // Title is set once here; nothing in this class updates it later.
            lblTitle.text = blkUserMng.getBlkUserTitle();
        }

        //--------------------------
        // Update is called once per frame
        void Update()
        {
        }

        //---------------------------------------------------
        //ブロック描画
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, false, false);
            //ラベルのみ表示
            CommonUnity.setCompActive(lblTitle, true);
        }

        //---------------------------------------------------
        //実行
        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            //「ユーザー」補助ブロックは通常のブロックとして実行されることはない
            CommonBlk.showInternalErr("BlkUser Somthing Wrong ? ");
            // Even after reporting the internal error, execution goes on with the next block
            // instead of stopping.
            return ctrl.getRunNext();
        }
    }
}
