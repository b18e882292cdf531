/*
 * On-screen arrow pad whose five buttons are found by child name in Awake, and which starts
 * hidden. Callers poll checkArrowPressed each frame instead of using button click events. It
 * reports a key while the pad is shown and the left mouse button is held with the pointer over
 * that button. showKeyboard places the pad against the root's right and bottom edges or hides it
 * off to the left, and eventResize repeats the placement after a resize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using ProgrammingBlock;
using ObdeMex;
using toio;

namespace ProgrammingBlock
{
    public class PnlArrowKeyboard : MonoBehaviour
    {
        private Button btnArrowUp;
        private Button btnArrowDown;
        private Button btnArrowLeft;
        private Button btnArrowRight;
        private Button btnArrowCenter;

        /// <summary>
        /// Records the last showKeyboard call; both polling and resize placement depend on it.
        /// </summary>
        private bool showStatus;

        private void Awake()
        {
            btnArrowUp = CommonUnity.getCompDecendant<Button>(gameObject, "btnArrowUp");
            btnArrowDown = CommonUnity.getCompDecendant<Button>(gameObject, "btnArrowDown");
            btnArrowLeft = CommonUnity.getCompDecendant<Button>(gameObject, "btnArrowLeft");
            btnArrowRight = CommonUnity.getCompDecendant<Button>(gameObject, "btnArrowRight");
            btnArrowCenter = CommonUnity.getCompDecendant<Button>(gameObject, "btnArrowCenter");
        }

        void Start()
        {
            showKeyboard(false);
        }

        void Update()
        {

        }

        public void showKeyboard(bool flgShow)
        {
            if (flgShow)
            {
                Vector2 posLT = this.getPosLT();
                CommonUnity.setCompToFront(this);
                CommonUnity.setRTFLocalLTbyFLT(GetComponent<RectTransform>(), posLT);
            }
            else
            {
                CommonBlk.hideCompOutside(this, ENHideRTFDirection.left);

            }
            showStatus = flgShow;
        }
        private Vector2 getPosLT(){
            Vector2 rootSize = CommonUnity.getRootRTF().rect.size;
            Vector2 pnlSize = GetComponent<RectTransform>().rect.size;
            // Left-top point that puts the panel's right and bottom edges on the root's, with y
            // negative downward. A 1920×1080 root and a 400×300 panel give (1520, -780).
            return new Vector2(rootSize.x - pnlSize.x, - (rootSize.y - pnlSize.y));
        }

        public bool checkArrowPressed(ENArrowKeyboardKey arrowKey)
        {
            if (!showStatus) { return false; }
            // Checks the button being held, not just pressed this frame, so the key reads true on
            // every frame it stays down.
            if (!Input.GetMouseButton(0)) { return false; }

            if (RectTransformUtility.RectangleContainsScreenPoint(getArrowButton(arrowKey).GetComponent<RectTransform>(), Input.mousePosition))
            {
                return true;
            }

            return false;
        }

        public void eventResize(){
            if (showStatus)
            {
                showKeyboard(true);
            }
        }

        private Button getArrowButton(ENArrowKeyboardKey arrowKey)
        {
            switch (arrowKey)
            {
                case ENArrowKeyboardKey.up:
                    return btnArrowUp;
                case ENArrowKeyboardKey.down:
                    return btnArrowDown;
                case ENArrowKeyboardKey.left:
                    return btnArrowLeft;
                case ENArrowKeyboardKey.right:
                    return btnArrowRight;
                case ENArrowKeyboardKey.center:
                    return btnArrowCenter;
            }

            // Any value not listed falls back to the centre button.
            return btnArrowCenter;
        }

        private bool checkArrowPressedPhysical(ENArrowKeyboardKey arrowKey)
        {
            KeyCode keyCode = KeyCode.None;
            switch (arrowKey)
            {
                case ENArrowKeyboardKey.up:
                    keyCode = KeyCode.UpArrow;
                    break;
                case ENArrowKeyboardKey.down:
                    keyCode = KeyCode.DownArrow;
                    break;
                case ENArrowKeyboardKey.left:
                    keyCode = KeyCode.LeftArrow;
                    break;
                case ENArrowKeyboardKey.right:
                    keyCode = KeyCode.RightArrow;
                    break;
                case ENArrowKeyboardKey.center:
                    // The centre key maps to Space; an unlisted value leaves KeyCode.None.
                    keyCode = KeyCode.Space;
                    break;
            }

            return Input.GetKey(keyCode);
        }
    }
}
