/*
 * Filler for an empty panel cell that sends execution left. runLogic returns getRunNextLeft and
 * does nothing else, so it reads no inputs and changes no registers. It runs at fast speed, leaves
 * all five control-visibility flags off and centres its icon, like the other direction fillers.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    // ブロックのないパネル座標。普通はない。プログラムのメッシュ領域と画面のメッシュ領域が違う場合に生じる
    /// <summary>
    /// 何もないときに左操作ブロック
    /// </summary>
    public class BlkNoneLeft : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconNoneLeft");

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
            adjustControlPos(ENAdjustControlPos.iconCenter);
        }


        override protected BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            return ctrl.getRunNextLeft();
        }
    }
}
