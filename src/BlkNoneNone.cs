using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    // ブロックのないパネル座標。普通はない。プログラムのメッシュ領域と画面のメッシュ領域が違う場合に生じる
    // no up, no right, no left, no down
    /// <summary>
    /// 何もないブロック
    /// </summary>
    public class BlkNoneNone : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconNoneNone");
            blockRunSpeed = ENBlockRunSpeed.fast;
        }

        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {

        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, false, false);
        }

        protected override void adjustControlPosAll()
        {
        }

        override protected BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            // Placeholder with no direction; continues with the normal next block.
            return ctrl.getRunNext();   // 何も行わないが、nullを返すとエラーになるので次のブロックを返す
        }
    }
}
