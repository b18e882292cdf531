/*
 * Runs a timed help mode: a full-screen panel catches pointer presses and shows a help tooltip for
 * whatever lies under the pointer. setShowHelpMode(true) stretches the panel over the screen and
 * enters the showing state. Each press restarts the idle timer. After 30 s without a press, Update
 * moves to the ending state, shows an ending message, and 4 s later turns the mode off. The target
 * is found by raycast: first the help button (which ends the mode), then a block, then any object
 * with a matching help resource string. An open dialog, if one is given, changes both the button
 * checked and the resource ID prefix.
 */
using ObdeMex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgrammingBlock 
{
	/****************************************************************************************/
	/* ヘルプ表示パネル */
	/****************************************************************************************/
	public class PnlShowHelp : MonoBehaviour {
		/// <summary>
		/// The mode moves none → showing → ending → none; setShowHelpMode(false) can also return it
		/// to none from any state.
		/// </summary>
		private enum ENShowHelp_ShowStatus
		{
			none,
			showing,
			ending,
		}

		/* メインキャンバス */
		private CanvMain main;
		/* 表示中のダイアログ */
		private	DlgCommon	curDlg;
		/* 塗りつぶしパネル */
		private Image		pnlShowHelpFrame;
		/* ショーヘルプ中のキャンセル判別用時間経過 */
		private float		timeLastOperation;
		/* ショーヘルプ終了状態への移行時間 */
		private float		timeEnding;


		/* ショーヘルプ実行状態 */
		private ENShowHelp_ShowStatus statusShowHelp = ENShowHelp_ShowStatus.none;

		/* 最後の操作から終了するまでの時間 */
		private const float CDuration_ShowHelp = 30.0f;
		/* 終了状態（表示だけ）の時間 */
		private const float CDuration_ShowHelpEnding = 4.0f;


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Awake () {
			main = CanvMain.getCanvMain();
		}
	
		void Start () { 
		}
	
		void Update () {
			switch(statusShowHelp)
			{
			case ENShowHelp_ShowStatus.showing:
				// Real time is used, so the timeout runs even when the game's timeScale is
				// changed. For example, last press at t=100: at t=130.1 the mode enters ending,
				// and after t=134.1 it turns off.
				if(Time.realtimeSinceStartup - timeLastOperation > CDuration_ShowHelp){
					/* 終了状態へ変更 */
					statusShowHelp = ENShowHelp_ShowStatus.ending;
					/* 終了状態への移行時間更新 */
					timeEnding = Time.realtimeSinceStartup;
					/* 終了の表示 */
					main.pnlToolTip.showToolTip(CommonSub.getResourceString("ShowHelp_Ending"));
				}
				break;

			case ENShowHelp_ShowStatus.ending:
				/* 終了状態の表示している時間はここで判定する */
				if(Time.realtimeSinceStartup - timeEnding > CDuration_ShowHelpEnding){
					/* ショーヘルプモード終了*/
					statusShowHelp = ENShowHelp_ShowStatus.none;
					this.setShowHelpMode(false);
				}
				break;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/* ヘルプ表示モード */
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void setShowHelpMode(bool show, DlgCommon dlg=null)
		{
			var rtf = this.GetComponent<RectTransform>();

			/* パネルを画面全体にし、一番前面に表示するかしないか */
			if(show){
				/* 終了状態では、受け付けない */
				if(statusShowHelp == ENShowHelp_ShowStatus.ending){
					// During the 4 s ending display a new start request is dropped, so the end
					// sequence always finishes.
					return;
				}

				// Anchors 0,1,1,0 with zero offsets stretch the panel over its whole parent.
				// Bringing it to the front lets it receive every pointer event.
				rtf.setRTFAnchors(0, 1, 1, 0);
				rtf.setRTFOffsets(0, 0, 0, 0);

				this.setCompToFront();

				/* 開始メッセージを表示する */
				main.pnlToolTip.showToolTip(CommonSub.getResourceString("ShowHelp_Start"));
				/* キャンセル判定用の時間更新 */
				timeLastOperation = Time.realtimeSinceStartup;

				/* ダイアログ設定（ダイアログ優先） */
				curDlg = dlg;

				/* ショーヘルプ中 */
				statusShowHelp = ENShowHelp_ShowStatus.showing;
			}
			else{
				// Turning the mode off shrinks the panel to 100×100 and moves it off the left
				// edge, so it no longer catches input.
				rtf.setRTFAnchors(0, 1, 0, 1);
				rtf.setRTFSize(new Vector2(100,100));

				CommonBlk.hideCompOutside(this, ENHideRTFDirection.left);

				/* ヘルプメッセージ隠し */
				main.pnlToolTip.hideToolTip();

				/* ショーヘルプ終了 */
				statusShowHelp = ENShowHelp_ShowStatus.none;
			}
		}

		/* ショーヘルプモード中かどうか */
		public bool getShowHelpShowing()
		{
			if(statusShowHelp == ENShowHelp_ShowStatus.none){
				return false;
			}
			return true;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/* コンポーネントイベント */
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void eventPnlShowHelp_PointerDown(BaseEventData data)
		{
			/* 終了状態では、受け付けない */
			if(statusShowHelp == ENShowHelp_ShowStatus.ending){
				return;
			}

			/* キャンセル判定用の時間更新 */
			timeLastOperation = Time.realtimeSinceStartup;

			/* スクリーン座標 */
			var screenPos = ((PointerEventData)data).position;
			/* オブジェクトを見つける */
			var go = getTargetGO(screenPos);
			// When nothing is found, or the help button ended the mode, any shown tooltip is
			// hidden.
			if(go == null){
				main.pnlToolTip.hideToolTip();
				return;
			}

			/* ヘルプを表示する */
			var mcPos = CommonBlk.convWorldPosToMCPosFLB(screenPos);
			showHelpGO(go,mcPos);
		}

		public void eventPnlShowHelp_Drag(BaseEventData data)
		{
			/* 終了状態では、受け付けない */
			if(statusShowHelp == ENShowHelp_ShowStatus.ending){
				return;
			}

			var p = (PointerEventData)data;

			/* 主に手ベルの誤動作キャンセルへの対応 */
			var dis = Vector2.Distance(p.pressPosition, p.position);
			// Drags shorter than 100 px are ignored. A longer drag gets a message that dragging
			// does nothing in this mode.
			if(dis < 100){
				return;
			}

			/* スクリーン座標を取得 */
			var mcpos = CommonBlk.convWorldPosToMCPosFLB(p.position);
			main.pnlToolTip.showToolTip(CommonSub.getResourceString("ShowHelp_NoOperation"), mcpos);
		}

		/* 画面からオブジェクトを割り出す */
		private GameObject getTargetGO(Vector2 worldPos)
		{
			/* Objectがトグルボタンならそいつを返ず。トグルボタン上のテキストだったらそのトグルボタン */
			GameObject convToggleGameObject(GameObject go)
			{
				if(go != null){
					// A press on a toggle's Background or Label child counts as the toggle itself,
					// so one help ID serves the whole toggle.
					if(go.name == "Background" || go.name == "Label") {
						var tog = go.transform.parent.GetComponent<Toggle>();
						if(tog != null){
							return tog.gameObject;
						}
					}
				}
				return go;
			}

            var eventData = new PointerEventData(EventSystem.current);
            eventData.position = worldPos;
            var raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            // The first pass looks for the help button anywhere in the hit list, so pressing it
            // ends the mode even when other objects lie above it.
            foreach (RaycastResult result in raycastResults)
            {
				/* ヘルプモード表示ボタンのとき */
				var btn = (curDlg==null) ? main.btnShowHelp : curDlg.btnShowHelp;
				if(result.gameObject == btn.gameObject ){
					this.setShowHelpMode(false);
					return null;
				}
			}

			/* ブロックを探す */
			foreach (RaycastResult result in raycastResults)
			{
				// The help panel itself is always hit, so it is skipped. Hits are checked in
				// raycast order, and the first block or helpable object wins.
				if(result.gameObject != this.gameObject){
					/* ブロックのとき */
					var blk = BlkBase.checkRaycastResult(result.gameObject);
					if(blk != null){
						return blk.gameObject;
					}

					/* GameObjectを調用してチェック */
					var go = convToggleGameObject(result.gameObject);
					// An object counts as a target only if a help resource exists for its ID;
					// otherwise the search goes on to objects further down.
					if(chkHelpString(go)){
						return go;
					}
				}
			}

			return null;
		}

		/* オブジェクトに対してのヘルプを表示する */
		private void showHelpGO(GameObject go, Vector2 mcPos)
		{
			/* ブロックを探す */
			string msg;
			var blk = go.GetComponent<BlkBase>();
			if(blk != null){
				// Blocks on the palette panel get one shared message instead of their own tooltip.
				if(blk.isPanelBlks()){
					msg = CommonSub.getResourceString("ShowHelp_BlkOnPanelBlks");
				}
				else{
					msg = blk.getToolTipString();
				}
			}
			else{
				/* ブロック以外のものを探す */
				msg = getHelpString(go);
			}

			/* 表示する */
			if(!string.IsNullOrEmpty(msg)){
				/* ダイアログ優先 */
				main.pnlToolTip.showToolTip(msg, mcPos);
			}
		}

		/* オブジェクトのヘルプを取得する */
		private string getHelpString(GameObject go)
		{
			return CommonSub.getResourceString(getHelpID(go));
		}

		/* オブジェクトのヘルプを取得する */
		private bool chkHelpString(GameObject go)
		{
			return CommonSub.chkResourceString(getHelpID(go));
		}

		/* オブジェクトのヘルプのIDを取得する */
		private string getHelpID(GameObject go)
		{
			/* ダイアログがないとき */
			if(curDlg == null){
				// Example: an object "btnRun" gives "ShowHelp_GO_btnRun", or
				// "ShowHelp_DlgX_GO_btnRun" while a dialog named "DlgX" is set.
				return "ShowHelp_GO_" + go.name;
			}
			/* ダイアログがあるとき */
			else{
				return "ShowHelp_" + curDlg.gameObject.name + "_GO_" + go.name;
			}
		}

		/* オブジェクトの領域を表示して示す */
		private void showGOFrame(GameObject go)
		{
			var rtf = go?.GetComponent<RectTransform>();
			if(rtf == null){
				pnlShowHelpFrame.setCompActive(false);
				return;
			}

			Vector3[] rect = new Vector3[4];
			rtf.GetWorldCorners(rect);

			var size = new Vector2(rect[3].x - rect[0].x, rect[1].y - rect[0].y);
			size = CommonBlk.convWorldSizeToMCSize(size);

			pnlShowHelpFrame.GetComponent<RectTransform>().setRTFSize(size);
			pnlShowHelpFrame.transform.position = rect[1];

			pnlShowHelpFrame.setCompActive(true);
		}
	}
}
