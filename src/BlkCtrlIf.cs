/*
 * Conditional branch block. runLogic hands three things to RunMain.compareReg: the target register
 * number, the first input value, and the comparison named in the select box. It continues right
 * when the comparison holds and down otherwise. It keeps no block info and pushes nothing onto the
 * loop list, so it is tested once per pass.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //ファンクションブロック
    /// <summary>
    /// If文ブロック
    /// </summary>
    public class BlkCtrlIf : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlIf");
            initCmbSelect(CmbSelectList.cmbSelectListCompare);

            setTxbFromVar(1, "10");
        }

        protected override void Start()
        {
            base.Start();
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(true, false, true, true, false);
        }

        override protected BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            int numTgt = getTgt1Reg();

            CLVar varFrom1 = getFrom1Var();

            //セレクトボックスのインデックスを取得し、文字列に
            string compType = getSelectUniv();
            if (runMain.compareReg(numTgt, varFrom1, compType))
            {
                return ctrl.getRunNextRight();
            }

            return ctrl.getRunNextDown();
        }
    }
}
