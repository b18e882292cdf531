/*
 * Shows the toio connection state as a colored lamp, a label and a connect button. Update asks
 * toioMain for the connection status on a 0.2 s real-time interval. showToioStatus maps each
 * status to a color and text, and enables the button only when the state is neither connecting nor
 * connected. Clicking the button starts a connection through toioMain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock 
{
	/****************************************************************************************/
	/* toioメインパネル */
	/****************************************************************************************/
	public class PnlToioAreaMain : MonoBehaviour {
		/* メインキャンバス */
		private CanvMain main;
		/* toio接続状態（Image） */
		private Image	imgToioConnStatus;
		/* toio接続状態（テキスト） */
		private Text	lblToioConnStatus;
		/* toio接続ボタン */
		private Button	btnToioConn;
		/* 状態表示更新の間隔 */
		private const float CTimeStatusUpdateInterval = 0.2f;
		/* 状態表示更新の最終時間 */
		private float	timeStatusUpdateLast;

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Awake () {
			main = CanvMain.getCanvMain();
			imgToioConnStatus	= this.gameObject.getCompDecendant<Image>("imgToioConnStatus");
			lblToioConnStatus	= this.gameObject.getCompDecendant<Text>("lblToioConnStatus");
			btnToioConn 		= this.gameObject.getCompDecendant<Button>("btnToioConn");
		}

		void Start () {
			// Starts out showing the disconnected state.
			showToioStatus(ENToioConnectStatus.none);
		}

		void Update () {
			/* toio状態の表示更新 */
			if(Time.realtimeSinceStartup - timeStatusUpdateLast > CTimeStatusUpdateInterval){
				timeStatusUpdateLast = Time.realtimeSinceStartup;

				/* toio状態取得 */
				main.toioMain.getToioConnectStatus();
			}
		}

		public void clearConsole()
		{
		}

		/* toio接続状態表示 */
		public void showToioStatus(ENToioConnectStatus status)
		{
			// Yellow means connecting and green means connected. Any other status, including none,
			// shows red. The button is disabled while connecting or connected, so a second connect
			// can't start.
			switch(status){
			case ENToioConnectStatus.connecting:
				imgToioConnStatus.color = Color.yellow;
				lblToioConnStatus.text = CommonSub.getResourceString("Str_ToioConnStatus_Connecting");
				btnToioConn.setCompEnable(false);
				break;

			case ENToioConnectStatus.connected:
				imgToioConnStatus.color = Color.green;
				lblToioConnStatus.text = CommonSub.getResourceString("Str_ToioConnStatus_Connected");
				btnToioConn.setCompEnable(false);
				break;

			default:
				imgToioConnStatus.color = Color.red;
				lblToioConnStatus.text = CommonSub.getResourceString("Str_ToioConnStatus_Disconnect");
				btnToioConn.setCompEnable(true);
				break;
			}
		}

		/* toio接続ボタンイベント */
		public void eventBtnToioConn_Clicked()
		{
			main.toioMain.connectToioStart();
		}

	}
}
