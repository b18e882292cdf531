/*
 * Text console blocks. BlkTxtBase seeds text box 1 through setTxbFromVar, shows a single control,
 * and when run does nothing except return the next block. The subclasses set their own icons and
 * either clear the console or write the value read through getFrom1Var, with or without a trailing
 * CR LF.
 */
using System;
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    /// <summary>
    /// ブロック描画、実行の基底クラス
    /// </summary>
    public abstract class BlkTxtBase : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            // Gives text box 1 an initial value at Awake, so a new text block never starts empty.
            setTxbFromVar(1, "あ");
        }
        protected override void Start()
        {
            base.Start();
        }
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, false, true, false);
        }
        /// <summary>
        /// Default run step has no side effect; subclasses override it to touch the console before
        /// advancing.
        /// </summary>
        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            return ctrl.getRunNext();
        }
    }

    /// <summary>
    /// 文字列消去
    /// </summary>
    public class BlkTxtErase : BlkTxtBase
    {
        //---------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconTxtErase");
        }
        protected override void Start()
        {
            base.Start();
        }
        protected override void setControlsVisible()
        {
            // Erase takes no input, so every flag is false, replacing the one control the base
            // shows.
            setConrolsVisibleSub(false, false, false, false, false);
        }
        //実行
        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            runMain.clearConsole(true);
            return ctrl.getRunNext();
        }
    }

    /// <summary>
    /// 文字列表示
    /// </summary>
    public class BlkTxtOut : BlkTxtBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconTxtOut");
        }
        protected override void Start()
        {
            base.Start();
        }
        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            // Whatever getFrom1Var returns is turned into text with ToString and written with no
            // line break.
            string strOut = getFrom1Var().ToString();
            runMain.writeConsole(strOut);
            return ctrl.getRunNext();
        }
    }

    /// <summary>
    /// 文字列表示（改行）
    /// </summary>
    public class BlkTxtOutCR : BlkTxtBase
    {
        //---------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconTxtOutCR");
        }
        protected override void Start()
        {
            base.Start();
        }
        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            // The appended CR LF makes the next console output start on a new line.
            String strOut = getFrom1Var().ToString() + "\r\n";
            runMain.writeConsole(strOut);
            return ctrl.getRunNext();
        }
    }
}
