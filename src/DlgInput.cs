/*
 * Asks the user for one line of text, optionally restricted to numbers, and passes it to a
 * callback. dlgShow sets the message, the default text and the callbacks after Awake has run, and
 * Start applies them. OK is enabled only while the field is not empty, and an optional check
 * callback can reject the value and keep the dialog open. A dialog opened with
 * dlgShow_CallbackByCanel also calls the callback on Cancel, passing an empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
	public class DlgInput : DlgCommon
	{
		string msg;
		string inputDefault;

		//------------------------------------------
		// メンバ変数
		//------------------------------------------
		Text txtTitle;
		Text txtMsg;
		InputField inpText;
		/// <summary>
		/// When true, Cancel reports an empty string through callBack. OK never passes an empty
		/// string, so the caller can tell the two cases apart.
		/// </summary>
		bool flgCallbackByCancel =false;	// キャンセル時にコールバック

		System.Action<string> callBack;			// OK時のみコールバック
		/// <summary>
		/// Returns false to reject the value; the dialog then stays open and callBack is not
		/// called.
		/// </summary>
		System.Func<string, bool> checkCallBack;
		bool flgNumeric;

		//------------------------------------------
		// 呼び出し
		//------------------------------------------
		public static GameObject dlgShow( string msg, string inputDefault, bool flgNumeric, System.Action<string> callBack, System.Func<string, bool> checkCallBack){
			// 入力されていなければOKできない
			GameObject go =DlgCommon.createDlg( "DlgInput");
			DlgInput dlg =go.GetComponent<DlgInput>();

			dlg.inputDefault =inputDefault;
			dlg.msg =msg;
			dlg.callBack =callBack;
			dlg.checkCallBack =checkCallBack;
			dlg.flgNumeric =flgNumeric;
			return go;
		}
		public static GameObject dlgShow_CallbackByCanel( string msg, string inputDefault, bool flgNumeric, System.Action<string> callBack, System.Func<string, bool> checkCallBack){
			// 入力されていなければOKできない
			GameObject go =dlgShow( msg, inputDefault, flgNumeric, callBack, checkCallBack);
			DlgInput dlg =go.GetComponent<DlgInput>();

			// Set after dlgShow returns; this still takes effect, because the flag is only read
			// when Cancel is clicked.
			dlg.flgCallbackByCancel =true;
			return go;
		}
		//------------------------------------------
		// Unityメソッド
		//------------------------------------------
		protected override void Awake(){
			base.Awake();

			this.txtTitle = CommonUnity.getGODecendant( this.gameObject, "txtTitle").GetComponent<Text>();
			this.txtMsg = CommonUnity.getGODecendant( this.gameObject, "txtMsg").GetComponent<Text>();
			this.inpText = CommonUnity.getCompDecendant<InputField>( this.gameObject, "inpText");

			// The listener is added in Awake, before Start assigns the default text.
			this.inpText.onValueChanged.AddListener( (str)=>{inpText_ValueChanged(str);});

			this.noResizeByOrientation =true;	// ダイアログ全体のサイズ変更はさせない
		}
		protected override void Start(){
			base.Start();

			this.txtMsg.text = this.msg;
			this.txtTitle.text =CommonSub.getProgramLocalName();
			this.inpText.text = this.inputDefault;

			if( this.flgNumeric){
				// DecimalNumber limits typing to a number with an optional sign and decimal point;
				// callers still receive the value as a string.
				this.inpText.contentType =InputField.ContentType.DecimalNumber;
			}

			CommonUnity.setCompEnable( this.btnOK, false);

			// モバイルの場合はキーボードを自動で表示してしまうのでしない
			if( !CommonUnity.isPlatformTabletOrPhone())
				this.inpText.Select();
		}

		// Update is called once per frame
		protected override void Update () {
			base.Update ();
		}

		//------------------------------------------
		// イベント
		//------------------------------------------
		public void inpText_ValueChanged( string text){
			// 入力が空ならば、OKボタンを有効にしない
			bool flg =!string.IsNullOrEmpty( this.inpText.text);

			CommonUnity.setCompEnable( this.btnOK, flg);
		}
		protected override void btnOK_Click(){
			// 入力値のチェック
			string str =this.inpText.text;
			// 空文字の場合は何もしない
			if( string.IsNullOrEmpty( str))
				return;
			// 入力値チェックコールバック
			if( checkCallBack !=null){
				if( !checkCallBack( str))
					return;
			}

			// 入力値のコールバック
			if( this.callBack !=null)
				this.callBack( str);

			this.closeDlg();
		}
		protected override void btnCancel_Click(){
			// キャンセル時、コールバックありがcallBackが設定されている
			if( this.callBack !=null && this.flgCallbackByCancel)
				this.callBack( "");

			// The base Cancel handler closes the dialog after any callback has run.
			base.btnCancel_Click();
		}
	}
}
