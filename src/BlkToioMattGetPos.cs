/*
 * Defines a block that reads the cube's mat position via runMain.getToioMattPos and writes X and Y
 * into two target registers. The Point type comes from System.Drawing.
 */
using System.Drawing;
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    public class BlkToioMattGetPos : BlkToioMattBase
    {
        protected override void Awake()
        {
            base.Awake();

            imgIcon.sprite = ObdeMex.CommonSub.getResourceImage("IconToioMattGetPos");

            // Sets the tgt2 display data to 1, the same call BlkTTLGetPos makes for its second
            // register.
            setBlkDispData(ENBlkBaseDataType.tgt2, 1);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void setControlsVisible()
        {
            // Two target flags are set and no input flags, matching the two registers this block
            // writes.
            setConrolsVisibleSub(true, true, false, false, false);
        }

        /// <summary>
        /// This block runs once and returns the next block immediately. It derives from
        /// BlkToioMattBase rather than BlkToioMattWaitBase, so it never waits.
        /// </summary>
        protected override BlkBase runLogicToioMatt(RunMain runMain, RunCtrl ctrl)
        {
            int tgtX = getTgt1Reg();                                      // 値を代入する変数を取得。
            int tgtY = getTgt2Reg();

            if (runMain.getToioMattPos(out Point pos))                         // ToioMattの位置を代入して
            {
                runMain.setReg(tgtX, new CLVar(pos.X));                                         // 変数にその座標をセット
                runMain.setReg(tgtY, new CLVar(pos.Y));
            }
            else
            {
                runMain.setReg(tgtX, new CLVar(0L));                                             // 検知しなかった場合、上記で実施した動作が残らない様に強制初期化。
                runMain.setReg(tgtY, new CLVar(0L));
            }

            return ctrl.getRunNext();
        }

    }
}
