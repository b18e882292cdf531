/*
 * Defines a block with no inputs that calls runMain.clearShapes and then continues with the next
 * block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLErase : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLErase");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, false, false);   // Eraseは位置合わせのため、横に入力欄を配置していない。
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            // Only the shapes are cleared; the turtle object runMain.ttl is not touched here.
            runMain.clearShapes();

            return ctrl.getRunNext();
        }
    }
}
