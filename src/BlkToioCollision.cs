/*
 * Defines a block that stores 1 in the target register when runMain.chkToioCollision returns true
 * and 0 otherwise. It then continues with the next block.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioCollision : BlkToioBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioCollision");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(true, false, false, false, false);
        }

        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();

            // Unlike BlkToioButton, there is no error result to handle here; the check returns a
            // plain bool.
            bool collision = runMain.chkToioCollision();
            int rslt = collision ? 1 : 0;

            runMain.setReg(tgt, new CLVar(rslt));

            return ctrl.getRunNext();
        }
    }
}
