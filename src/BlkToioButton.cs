/*
 * Defines a block that reads the cube's button state via runMain.chkToioButton and writes 1 or 0
 * into the target register.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioButton : BlkToioBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioButton");
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            // Only the target register is shown; the block has no inputs.
            setConrolsVisibleSub(true, false, false, false, false);
        }

        protected override BlkBase runLogicToio(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();

            ENToioButtonStatus button = runMain.chkToioButton();
            // On error this returns null before touching the register, so the target keeps its
            // earlier value.
            if (button == ENToioButtonStatus.error) { return null; }
            // 1 is stored while the cube's button is pressed (down), 0 while it is up.
            int rslt = (button == ENToioButtonStatus.down) ? 1 : 0;

            runMain.setReg(tgt, new CLVar(rslt));

            return ctrl.getRunNext();
        }
    }
}
