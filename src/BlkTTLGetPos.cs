/*
 * Defines a block that reads the turtle position runMain.ttl.pos. It stores X in the first target
 * register and Y in the second.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkTTLGetPos : BlkTTLBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconTTLGetPos");

            // Sets the tgt2 display data to 1, the same call BlkToioMattGetPos makes for its
            // second target register.
            setBlkDispData(ENBlkBaseDataType.tgt2, 1);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            // Two target flags are set and no input flags, since this block writes two registers
            // and reads none.
            setConrolsVisibleSub(true, true, false, false, false);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgtX = getTgt1Reg();
            int tgtY = getTgt2Reg();

            runMain.setReg(tgtX, new CLVar(runMain.ttl.pos.X));
            runMain.setReg(tgtY, new CLVar(runMain.ttl.pos.Y));

            return ctrl.getRunNext();
        }

    }
}
