/*
 * Pops up the full text of an InpNumQuavedex field in front of everything and hides it again once
 * Update sees two seconds of real time have passed.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
    public class PnlNumQuavedexShowAll : MonoBehaviour
    {
        Text txtNumQuavedexShowAll;

        bool showStatus;
        float timeShowStart;

        private void Awake()
        {
            txtNumQuavedexShowAll = CommonUnity.getCompDecendant<Text>(gameObject, "txtNumQuavedexShowAll");
        }

        void Start()
        {
            showAllText(false, null);
        }

        void Update()
        {
            if (! showStatus) { return; }

            if ((Time.realtimeSinceStartup - timeShowStart) > 2f)
            {
                showAllText(false, null);
            }
        }

        /// <summary>
        /// inpTarget is read only when showing, so null is allowed when hiding.
        /// </summary>
        public void showAllText(bool flgShow, InpNumQuavedex inpTarget){
            if (!flgShow)
            {
                CommonUnity.setCompActive(this, false);
                showStatus = false;
                return;
            }
            RectTransform rtfPnl = GetComponent<RectTransform>();

            // 座標は、MCスケールのサイズ(目標サイズ)
            Vector3[] corners = new Vector3[4];
            inpTarget.txtMain.GetComponent<RectTransform>().GetWorldCorners(corners);
            float widMC = CommonBlk.convWorldWidthToMCWidth(corners[3].x - corners[0].x);
            float hgtMC = CommonBlk.convWorldHeightToMCHeight(corners[1].y - corners[0].y);

            float hgt = CommonUnity.getRootRTF().rect.height * 0.1f;
            // Height is a tenth of the root height; width keeps the field's aspect ratio but never
            // drops below five heights. With root height 800 the height is 80: a field 600 by 60
            // gives width 800, while 100 by 60 gives the minimum 400.
            float wid = Mathf.Max(hgt * widMC / hgtMC, hgt * 5f);

            CommonUnity.setRTFHeight(rtfPnl, hgt);
            CommonUnity.setRTFWidth(rtfPnl, wid);

            if (inpTarget.getTextWidth() < inpTarget.getBaseWidth())
            {
                txtNumQuavedexShowAll.alignment = TextAnchor.MiddleRight;
            }
            else
            {
                txtNumQuavedexShowAll.alignment = TextAnchor.MiddleCenter;
            }

            rtfPnl.localPosition = new Vector2(0, 0);
            txtNumQuavedexShowAll.text = inpTarget.txtMain.text;
            CommonUnity.setCompActive(this, true);
            CommonUnity.setCompToFront(this);
            showStatus = true;

            // realtimeSinceStartup ignores Time.timeScale, so the two-second timeout runs even
            // when game time is paused.
            timeShowStart = Time.realtimeSinceStartup;
        }
    }
}
