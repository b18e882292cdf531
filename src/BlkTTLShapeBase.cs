/*
 * Shared setup for shape blocks. It labels the two inputs as width and height, defaults both to
 * 50, and shows them with their labels. Its own runLogic just returns the next block, and each
 * shape class supplies the drawing call.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLShapeBase : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            lblFrom1.text = CommonSub.getResourceString("Str_BlkBase_LblFrom_ShapeWidth");
            lblFrom2.text = CommonSub.getResourceString("Str_BlkBase_LblFrom_ShapeHeight");

            // The ellipse and rectangle blocks call base.Awake before setting their icons, so
            // these defaults apply to all of them.
            setTxbFromVar(1, "50");
            setTxbFromVar(2, "50");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, true);

            CommonUnity.setCompActive(lblFrom1, true);
            CommonUnity.setCompActive(lblFrom2, true);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.fromLabel);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            return ctrl.getRunNext();
        }

    }
}
