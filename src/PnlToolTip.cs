/*
 * Shows a timed tooltip panel that hides itself. showToolTip sets the text, widens the panel to
 * fit the screen orientation, places it in the half of the screen away from the given point, and
 * records the start time. Update hides the panel once the display time has passed. The display
 * time grows with the text length. A click on the panel hides it at once.
 */
using ObdeMex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgrammingBlock 
{
	/****************************************************************************************/
	/* ヘルプ表示パネル */
	/****************************************************************************************/
	public class PnlToolTip : MonoBehaviour {
		/* メインキャンバス */
		private CanvMain main;
		/* ツールチップ */
		private Text	txtToolTip;
		/* ツールチップ表示更新時間 */
		private float	timeToolTipDispStart;


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Awake () {
			main = CanvMain.getCanvMain();
			txtToolTip = this.gameObject.getCompDecendant<Text>("txtToolTip");
		}
	
		void Start () { 
			this.setCompActive(false);
		}
	
		void Update () {
			/* 時間経過でツールチップ表示をしない */
			if(this.getCompActive()){
				// The limit is read from the current text on every frame, so a new message also
				// resets the timeout through timeToolTipDispStart.
				if(Time.realtimeSinceStartup - timeToolTipDispStart > getShowToolTipTime()){
					this.hideToolTip();
				}
			}
		}

		/* ヘルプ表示 */
		public void showToolTip(string msg)
		{
			// With no position the point is taken at the full height, so this form always takes
			// the first branch of the position test below.
			showToolTip(msg, new Vector2(0, main.rtfMain.rect.height));
		}

		/* 文字数に応じたツールチップ表示時間 */
		private float getShowToolTipTime()
		{
			// Integer division: 20 chars add 2 s, 13 add 1 s and 6 add none, all on top of the
			// base time.
			float timeAdd = txtToolTip.text.Length / 7;
			return Settings.timeToolTipDispBase + timeAdd;
		}

		public void showToolTip(string msg, Vector2 posMC)
		{
			var rtf = this.GetComponent<RectTransform>();

			/* 画面の向きに合わせて横幅を設定 */
			if(CommonSub.getScreenOrientation() == ENScreenOrientation.portrait){
				// Only the horizontal anchors change (null leaves the vertical ones as they are):
				// 80% of the width in portrait, 90% in landscape.
				rtf.setRTFAnchors(0.1f, null, 0.9f, null);
			}
			else{
				rtf.setRTFAnchors(0.05f, null, 0.95f, null);
			}

			/* ヘルプ表示枠の表示位置を、押した位置の上下に設定 */
			var height = main.rtfMain.rect.height;
			// A y above half the canvas height moves the panel down to −height/4; otherwise it
			// moves up to +height/4. For a height of 800, y=500 gives −200.
			if(posMC.y > height/2){
				this.transform.setTFLocalPosY(-(height/4));
			}
			else{
				this.transform.setTFLocalPosY(height/4);
			}

			/* 表示開始時間設定 */
			timeToolTipDispStart = Time.realtimeSinceStartup;

			txtToolTip.text = msg;
			// The panel is brought to the front before it is shown, so it draws over the help
			// panel and any dialogs.
			this.setCompToFront();
			this.setCompActive(true);
		}

		public void hideToolTip()
		{
			this.setCompActive(false);
		}

		public void pnlToolTip_PointerClick(BaseEventData data)
		{
			this.hideToolTip();
		}
	}
}
