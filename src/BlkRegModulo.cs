/*
 * Remainder block, shaped like the division block. runLogic hands the target register and both
 * inputs to RunMain.calcModulo and continues via getRunNext.
 */
using ObdeMex;

namespace ProgrammingBlock
{
    //剰余ブロック
    /// <summary>
    /// 剰余ブロック
    /// </summary>
    public class BlkRegModulo : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            // The icon follows the UI language: the Japanese setting gets the base image, and
            // every other language gets the "_en" variant.
            if (Settings.getLanguage() == Settings.CLanguage_Setting_JA)
            {
                imgIcon.sprite = CommonSub.getResourceImage("IconRegModulo");
            }
            else
            {
                imgIcon.sprite = CommonSub.getResourceImage("IconRegModulo_en");
            }

            // The two inputs are preset to 5 and 3.
            setTxbFromVar(1, "5");
            setTxbFromVar(2, "3");
        }

        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {

        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(true, false, false, true, true);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int numTgt = getTgt1Reg();

            CLVar var1 = getFrom1Var();
            CLVar var2 = getFrom2Var();

            runMain.calcModulo(numTgt, var1, var2);
            return ctrl.getRunNext();
        }
    }
}
