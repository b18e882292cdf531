/*
 * While-loop block. On each entry it compares the target register with the first input value,
 * using the comparison named in the select box, via RunMain.compareReg. When that holds, it pushes
 * itself onto RunCtrl's loop list and runs the right branch; when it fails, it continues below. It
 * keeps no counter or block info, so the condition is simply tested again on every entry.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //ファンクションブロック
    /// <summary>
    /// while文ブロック
    /// </summary>
    public class BlkCtrlWhile : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlWhile");
            initCmbSelect(CmbSelectList.cmbSelectListCompare);

            setBlkDispData(ENBlkBaseDataType.fromVar1, "10");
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
            int regTgt = getTgt1Reg();

            CLVar varFrom = getFrom1Var();

            string compType = getSelectUniv();

            if (runMain.compareReg(regTgt, varFrom, compType))
            {
                ctrl.pushListBlkLoop(this);
                return ctrl.getRunNextRight();
            }
            else
            {
                // while文の条件に合致しないため、ループに入らず、
                // while文を抜けて次の処理へ
                return ctrl.getRunNextDown();
            }
        }
    }
}
