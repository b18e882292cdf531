/*
 * Filled counterpart of BlkTTLShapeEllipse. It uses the same width and height inputs from
 * BlkTTLShapeBase and passes them as doubles to runMain.ttlDrawEllipse.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLShapeEllipseFill : BlkTTLShapeBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLShapeEllipseFill");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar fromWidth = getFrom1Var();
            CLVar fromHeight = getFrom2Var();

            // The leading true is what separates this block from the outline version, which passes
            // false.
            runMain.ttlDrawEllipse(true, fromWidth.ToDouble(), fromHeight.ToDouble());

            return ctrl.getRunNext();
        }
    }
}
