/*
 * Defines a mat block that sends one input value to runMain.setToioMattMove. BlkToioMattWaitBase
 * makes sure it is sent once and then waits for the move to end.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMattMove : BlkToioMattWaitBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMattMove");
            // The input starts at 10, and no label or unit is shown for it.
            setTxbFromVar(1, "10");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);
        }

        protected override void runLogicToioMattWait(RunMain runMain, RunCtrl ctrl)
        {
            CLVar from = getFrom1Var();

            runMain.setToioMattMove(from);
        }
    }
}
