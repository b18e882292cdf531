/*
 * Filled counterpart of BlkTTLShapeRectangle. It uses the same width and height inputs from
 * BlkTTLShapeBase and passes them as doubles to runMain.ttlDrawRectangle.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLShapeRectangleFill : BlkTTLShapeBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLShapeRectangleFill");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar fromWidth = getFrom1Var();
            CLVar fromHeight = getFrom2Var();

            // The leading true is what separates this block from the outline rectangle, which
            // passes false.
            runMain.ttlDrawRectangle(true, fromWidth.ToDouble(), fromHeight.ToDouble());

            return ctrl.getRunNext();
        }
    }
}
