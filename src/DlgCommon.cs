/*
 * Base class for the program's dialogs. On Awake each instance adds itself to a static list, and
 * closeDlg removes it, so getCurDlg returns the most recently opened dialog that is still open.
 * Awake also finds the OK and Cancel buttons and pnlDialog by name, records the panel's starting
 * anchors and wires up both buttons. Subclasses therefore call base.Awake before they use btnOK.
 * Each frame, Update compares the dialog's rect with the previous one; when it changes, the panel
 * is either scaled to fit or re-anchored for portrait or landscape.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock
{
	public abstract class DlgCommon : MonoBehaviour {
		//------------------------------------------
		// 静的メンバ
		//------------------------------------------
		private static List<DlgCommon> listDlg =new List<DlgCommon>();

		//------------------------------------------
		// メンバ変数
		//------------------------------------------
		protected Button btnOK;
		protected Button btnCancel;
		protected Image pnlDialog;
		/// <summary>
		/// Anchors taken from the prefab before any resize overwrites them; portrait restores them,
		/// and landscape derives its height from them.
		/// </summary>
		Vector2 anchorMin_init;
		Vector2 anchorMax_init;
		protected bool noResizeByOrientation;

		protected abstract void btnOK_Click();

		protected CanvMain main;

		public Button btnShowHelp;

		protected virtual void Awake(){
			main = CanvMain.getCanvMain();

			listDlg.Add( this);

			CommonBlk.initControlsCommon( this.gameObject);

			this.btnOK = CommonUnity.getCompDecendant<Button>( this.gameObject, "btnOK");
			this.btnCancel = CommonUnity.getCompDecendant<Button>( this.gameObject, "btnCancel");
			this.pnlDialog = CommonUnity.getCompDecendant<Image>( this.gameObject, "pnlDialog");

			RectTransform rtPnlDialog =pnlDialog.GetComponent<RectTransform>();
			anchorMin_init =rtPnlDialog.anchorMin;
			anchorMax_init =rtPnlDialog.anchorMax;
			
			btnOK.onClick.AddListener( btnOK_Click);
			btnCancel.onClick.AddListener( btnCancel_Click);
		}
		protected virtual void Start(){
			// Clears the UI selection so that no control in the new dialog starts out selected.
			EventSystem.current.SetSelectedGameObject(null);
		}
		
		Rect lastRect;

		protected virtual void Update(){
			// インスペクタで指定したサイズに合わせて中身も拡大縮小する
			Rect rtCur =this.GetComponent<RectTransform>().rect;
			// lastRect starts as an empty Rect, so the first Update with a real size always runs
			// the resize once.
			if( rtCur != lastRect){
				lastRect =rtCur;
				resizeByOrientaion();
			}
		}
		private void resizeByOrientaion(){
			RectTransform rcThis = this.GetComponent<RectTransform>();
			RectTransform rcDlg = pnlDialog.GetComponent<RectTransform>();

			if( noResizeByOrientation){
				// DialogのPanel全体を小さくする
				RectTransform rcPanel = pnlDialog.GetComponent<RectTransform>();
				if( rcPanel.rect.width > rcThis.rect.width || rcPanel.rect.height > rcThis.rect.height){
					// Only shrinks: a panel larger than the dialog area is scaled to 98% of that
					// area with its aspect kept; otherwise its scale is reset to 1.
					Vector2 size = rcThis.rect.size *0.98f;
					CommonUnity.setRTFSizeByScaleWithAspect( rcPanel, size);
				}
				else {
					rcPanel.localScale = new Vector2( 1f, 1f);
				}
				return;
			}

			if( CommonSub.getScreenOrientation() == ENScreenOrientation.portrait){
				rcDlg.anchorMin =anchorMin_init;
				rcDlg.anchorMax =anchorMax_init;
			}
			else{
				Vector2 anchorMin;
				anchorMin.x = 0.02f;
				Vector2 anchorMax;
				anchorMax.x = 0.98f;
				float height =anchorMax_init.y - anchorMin_init.y;
				// Landscape keeps 70% of the original anchor height, centred vertically. Starting
				// y anchors of 0.2 to 0.8 give a height of 0.6 and new anchors of 0.29 to 0.71,
				// with x fixed at 0.02 to 0.98.
				anchorMin.y = 0.5f - height *0.7f/2;
				anchorMax.y = 0.5f + height *0.7f/2;
				rcDlg.anchorMin =anchorMin;
				rcDlg.anchorMax =anchorMax;
			}
		}

		//------------------------------------------
		// C#メソッド
		//------------------------------------------
		public virtual void closeDlg(){
			listDlg.Remove( this);

			UnityEngine.Object.Destroy( this.gameObject);
		}

		protected virtual void btnCancel_Click(){
			this.closeDlg();
		}

		//------------------------------------------
		// 呼び出し
		//------------------------------------------

		// 現在のダイアログを返す
		public static DlgCommon getCurDlg(){
			if( listDlg.Count==0)	return null;

			// The list is in Awake order, so the last entry is the newest dialog that has not been
			// closed.
			return listDlg[listDlg.Count-1];
		}

		// シーンの上にダイアログを表示する
		public static GameObject createDlg( string prefabName){
			// 戻り値：GameObject

			return CommonUnity.createPrefab( prefabName, null, null);
		}
	}
}
