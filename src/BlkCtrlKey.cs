/*
 * Key branch block that reads Unity input. runLogic continues right while the key named in the
 * select box is held, and down otherwise. getKeyCode turns the select text into a
 * UnityEngine.KeyCode, ignoring case.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock
{
    //キーブロック
    /// <summary>
    /// キーブロック
    /// </summary>
    public class BlkCtrlKey : BlkBase
    {
        protected override void Awake()
        {
            base.Awake();
            imgIcon.sprite = CommonSub.getResourceImage("IconCtrlKey");
            initCmbSelect(CmbSelectList.cmbSelectListKeys);
        }

        protected override void Start()
        {
            base.Start();
        }

        //有効／無効が必要となる度毎に変更が必要なもの
        protected override void setControlsVisible()
        {
            setConrolsVisibleSub(false, false, true, false, false);
        }

        protected override void adjustControlPosAll()
        {
            adjustControlPos(ENAdjustControlPos.selectOnly);
        }

        protected override BlkBase runLogic(RunMain runMain, RunCtrl ctrl)
        {
            // Input.GetKey is true on every frame the key stays down, not only on the frame it is
            // pressed.
            if (Input.GetKey(getKeyCode()))
            {
                return ctrl.getRunNextRight();
            }

            return ctrl.getRunNextDown();
        }

        public KeyCode getKeyCode()
        {
            // Text that names no KeyCode member makes Enum.Parse throw ArgumentException.
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), getSelectUniv(), true);
        }
    }
}
