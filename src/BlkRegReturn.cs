/*
 * Defines a block that marks its target register through runMain.setFlgRegsReturn(tgt, true) and
 * then continues. It takes no input values, so Awake sets no defaults.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkRegReturn : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconRegReturn");
        }

        protected override void Start()
        {
            base.Start();
        }

        void Update()
        {

        }

        protected override void setControlsVisible()
        {
            // Only the first flag is set, matching the single target register that runLogic reads.
            setConrolsVisibleSub(true, false, false, false, false);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int tgt = getTgt1Reg();

            runMain.setFlgRegsReturn(tgt, true);

            return ctrl.getRunNext();
        }
    }
}
