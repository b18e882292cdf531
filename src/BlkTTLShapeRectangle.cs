/*
 * Draws a rectangle outline. The width and height inputs are converted to double and passed to
 * runMain.ttlDrawRectangle with false as the first argument.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLShapeRectangle : BlkTTLShapeBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLShapeRectangle");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar fromWidth = getFrom1Var();
            CLVar fromHeight = getFrom2Var();

            // BlkTTLShapeRectangleFill makes the same call with true; that first argument is the
            // only difference between the two blocks.
            runMain.ttlDrawRectangle(false, fromWidth.ToDouble(), fromHeight.ToDouble());

            return ctrl.getRunNext();
        }
    }
}
