using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLWidth : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLWidth");

            // The width starts at 1. There is no setControlsVisible override, so BlkTTLBase's
            // single-input layout is used.
            setTxbFromVar(1, "1");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            CLVar xVar = getFrom1Var();

            runMain.ttl.penWidth = xVar.ToDouble();

            return ctrl.getRunNext();
        }
    }
}
