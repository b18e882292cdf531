/*
 * Shows the about dialog. Start fills in the version text, and two buttons copy or open whatever
 * URL the URL text field shows. Each credit button loads a text resource for the current language
 * into one shared scrolling text area. dlgShow creates the dialog from its prefab, and OK closes
 * it through the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
	public class DlgAbout : DlgCommon
	{
		Text txtProgramVersion;
		Text txtProgramURL;
		Text txtShowCreditInfo;
		ScrollRect scrShowCreditInfo;

		public static GameObject dlgShow(){
			return DlgCommon.createDlg( "DlgAbout");
		}

		protected override void Awake(){
			base.Awake();
			this.txtProgramVersion = CommonUnity.getCompDecendant<Text>( this.gameObject, "txtProgramVersion");
			this.txtProgramURL = CommonUnity.getCompDecendant<Text>( this.gameObject, "txtProgramURL");
			this.txtShowCreditInfo = CommonUnity.getCompDecendant<Text>( this.gameObject, "txtShowCreditInfo");
			this.scrShowCreditInfo = CommonUnity.getCompDecendant<ScrollRect>( this.gameObject, "scrShowCreditInfo");

			this.noResizeByOrientation =true;	// ダイアログ全体のサイズ変更はさせない
		}
		protected override void Start(){
			base.Start();
		
			this.txtProgramVersion.text = "Version " +CommonSub.getMyVersion();
		}
	
		// Update is called once per frame
		protected override void Update () {
			base.Update ();
		}

		//------------------------------------------
		// イベント
		//------------------------------------------
		protected override void btnOK_Click(){
			this.closeDlg();
		}
		public void eventBtnURLCopy_Click(){
			// The text shown in the field is the only source of the URL, for both copying and
			// opening.
			CommonUnity.setClipboard( this.txtProgramURL.text);
		}
		public void eventBtnURLOpen_Click(){
			Application.OpenURL( this.txtProgramURL.text);
		}
		public void eventBtnShowNotoFont_Click(){
			// The credit buttons differ only in the resource path; the text loaded for the current
			// language replaces whatever was shown before.
			TextAsset textAsset =CommonSub.loadResourceString( "Strings/NotoFont/LICENSE_OFL", Settings.getLanguage());
			this.txtShowCreditInfo.text = textAsset.text;
			// A normalized position of 1 is the top of a vertical ScrollRect, so each newly loaded
			// text starts at its first line instead of keeping the old scroll offset.
			this.scrShowCreditInfo.verticalNormalizedPosition = 1f;
		}
		public void eventBtnShowWebGLInput_Click(){
			TextAsset textAsset =CommonSub.loadResourceString( "Strings/WebGLInput/LICENSE", Settings.getLanguage());
			this.txtShowCreditInfo.text = textAsset.text;
			this.scrShowCreditInfo.verticalNormalizedPosition = 1f;
		}
		public void eventBtnShowToioSDK_Click(){
			TextAsset textAsset =CommonSub.loadResourceString( "Strings/ToioSDK/LICENSE", Settings.getLanguage());
			this.txtShowCreditInfo.text = textAsset.text;
			this.scrShowCreditInfo.verticalNormalizedPosition = 1f;
		}
		public void eventBtnShowContract_Click(){
			TextAsset textAsset =CommonSub.loadResourceString( "Strings/Readme", Settings.getLanguage());
			this.txtShowCreditInfo.text = textAsset.text;
			this.scrShowCreditInfo.verticalNormalizedPosition = 1f;
		}
	}
}
