/*
 * Division block. runLogic reads the target register number and both input values, passes them to
 * RunMain.calcDevide, then continues via getRunNext. The block keeps no state of its own. Awake
 * presets the two inputs to 4 and 2.
 */
using ObdeMex;

namespace ProgrammingBlock
{
    //割り算ブロック
    /// <summary>
    /// 割り算ブロック
    /// </summary>
    public class BlkRegDevide : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconRegDevide");

            setTxbFromVar(1, "4");
            setTxbFromVar(2, "2");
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

            runMain.calcDevide(numTgt, var1, var2);
            return ctrl.getRunNext();
        }
    }
}
