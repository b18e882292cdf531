/*
 * Appends single-line debug messages to a scrolling UI text panel and switches that panel on or
 * off. Awake stores the text and scroll rect in static fields, so showDebugMsg does nothing until
 * an instance has woken. showDebugMsg compares the text height before and after appending. It may
 * arm a counter that Update counts down, snapping the view to the bottom after layout has caught
 * up. showDebugWindow finds the panel on first use, then sets or flips its active state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using TMPro;

namespace ObdeMex {
	public class PnlDebug : MonoBehaviour {


		private static Text txtDebug = null;
		private static ScrollRect scrRect = null;
		private static PnlDebug pnlDebug = null;

		/// <summary>
		/// -1 means idle; showDebugMsg sets 1, so the snap runs on the second Update after the
		/// message.
		/// </summary>
		private static int cntScrollToBottom =-1;



		private void Awake() {
			txtDebug = GameObject.Find("txtDebug").GetComponent<Text>();
			scrRect = GetComponent<ScrollRect>();
		}

		// Use this for initialization
		void Start() {
		}

		// Update is called once per frame
		void Update() {

			// ScrollToBottom処理
			if (cntScrollToBottom >= 0) {
				if (cntScrollToBottom == 0) {
					scrRect.verticalNormalizedPosition = 0;
				}
				cntScrollToBottom--;
			}
		}

		// static func.
		public static void showDebugMsg(string msg) {

			if (txtDebug==null) {
				return;
			}

			var tmpHeightBefore = txtDebug.preferredHeight;
			var tmpClipHeight   = scrRect.GetComponent<RectTransform>().rect.height;
			var tmpScrVPosBefore= scrRect.verticalNormalizedPosition;

			// 改行でSplitして、先頭に来たものだけをShow。 これをしないと、テキストにかかる余白が増え続ける。
			char [] delimiter = {'\r', '\n'};
			// An empty message still adds a blank line.
			var tmpArr = msg.Split(delimiter);
			txtDebug.text += tmpArr[0]+"\r\n";	// Unity上では、Unix系の改行だとColorizerが効かない。

			var tmpHeightAfter  = txtDebug.preferredHeight;
			var tmpWndHeight	= scrRect.GetComponent<RectTransform>().rect.height;
			var tmpScrVPosAfter = scrRect.verticalNormalizedPosition;

			// The first branch catches the message that makes the content overflow the viewport;
			// the second keeps following new lines only while the view sits within 5% of the
			// bottom.
			if (tmpHeightBefore<tmpClipHeight && tmpHeightAfter>=tmpClipHeight) {

				// Delay1フレーム
				cntScrollToBottom = 1;

			} else if (tmpHeightAfter>=tmpClipHeight && tmpScrVPosBefore<=0.05f) { // tmpScrVPosBeforeが完全に0だと、常時下部表示になってしまう。

				// Delay1フレーム
				cntScrollToBottom = 1;
			}
		}

		public static void showDebugWindow(ENOnOffToggle oft) {

			if (pnlDebug==null) {
				pnlDebug = CommonUnity.getCompDecendant<PnlDebug>(CommonUnity.getRootRTF().gameObject, "pnlDebug");
			}

			bool showing = CommonSub.convOnOffToggle(oft, CommonUnity.getCompActive(pnlDebug));
			CommonUnity.setCompActive(pnlDebug,showing);
		}

	}
}
