/*
 * Lists the files with one extension in the default data folder. The user can pick or type a name
 * to save or open, rename or delete files, or switch to the clipboard. dlgShow sets the mode,
 * extension and callback only after Awake has run, so all the work that depends on them happens in
 * Start and Update. Start labels the dialog for its mode and builds one row per file by copying a
 * hidden template row; clicking a row selects it and copies its name into the input field. OK or
 * the clipboard button passes a full path or an empty string to the callback, along with the
 * device type, and closes the dialog.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock
{
	public class DlgFileList : DlgCommon
	{
		Color32 colorFileItemDefault =new Color32( 255, 255, 255, 255);	// 白
		/// <summary>
		/// Background of the selected row; every other row is reset to colorFileItemDefault on each
		/// selection.
		/// </summary>
		Color32 colorFileItemSelected =new Color32( 220, 255, 255, 255);

		//------------------------------------------
		// メンバ変数
		//------------------------------------------
		string folder;				// ファイルリスト表示フォルダ
		string defaultFileName;		// 操作ダイアログが表示されたときのTextInput.text。拡張子はない
		string fileExtension;		// ex ".bcy" "png"
		ENDlgFileListMode mode;		// 保存/ロード

		string saveFileName;		// 保存ボタン時、保存指定されたファイル名

		GameObject goContent;
		GameObject goViewport;
		ScrollRect scrFileList;
		List<Image> listFileItem =new List<Image>();
		InputField inpFileName;
		Image pnlFileItemTemplate;
		Image pnlFileItemSelected;
		Button btnFileRename;
		Button btnFileDelete;
		Button btnClipboard;

		/// <summary>
		/// Receives either the chosen full path, extension included, with devFile, or an empty path
		/// with devClipboard.
		/// </summary>
		System.Action<string, ENRDWRDevice> callBack;

		/// <summary>
		/// Set by a BeginDrag that actually scrolls and cleared by EndDrag; while it is set, row
		/// clicks are ignored so that a drag does not select a file.
		/// </summary>
		bool flgFileItemDragStart;
		Vector2 posFileItemDragStart;
		float dragStartVerticalPosY;

		//------------------------------------------
		// 呼び出し
		//------------------------------------------
		public static GameObject dlgShow( string defaultFileName, string fileExtension, ENDlgFileListMode mode, System.Action<string, ENRDWRDevice> callBack){
			// Instantiating the prefab already runs Awake, so the fields set below are available
			// to Start and later calls, but not to Awake.
			GameObject go =DlgCommon.createDlg( "DlgFileList");
			DlgFileList dlg =go.GetComponent<DlgFileList>();
			
			dlg.defaultFileName =defaultFileName;
			dlg.fileExtension =fileExtension;
			dlg.mode =mode;
			dlg.callBack =callBack;
			return go;
		}

		//------------------------------------------
		// Unity
		//------------------------------------------
		protected override void Awake(){
			base.Awake();

			// Both the listing and every path built by getPathName use this folder.
			this.folder =CommonUnity.getDefaultDataPath();
			this.scrFileList = CommonUnity.getCompDecendant<ScrollRect>( this.gameObject, "scrFileList");
			this.inpFileName = CommonUnity.getCompDecendant<InputField>( this.gameObject, "inpFileName");
			this.btnFileRename = CommonUnity.getCompDecendant<Button>( this.gameObject, "btnFileRename");
			this.btnFileDelete = CommonUnity.getCompDecendant<Button>( this.gameObject, "btnFileDelete");
			this.btnClipboard = CommonUnity.getCompDecendant<Button>( this.gameObject, "btnClipboard");

			this.goContent =CommonUnity.getScrollContent( this.scrFileList);
			this.goViewport =CommonUnity.getScrollViewport( this.scrFileList);

			this.pnlFileItemTemplate =CommonUnity.getCompDecendant<Image>( this.goContent, "pnlFileItemTemplate");
			// The template stays inactive and serves only as the source that rows are copied from.
			CommonUnity.setCompActive( this.pnlFileItemTemplate, false);

			this.btnShowHelp =CommonUnity.getCompDecendant<Button>( this.gameObject, "btnShowHelp");

			// Stays disabled until setButtonEnable sees a non-empty file name.
			CommonUnity.setCompEnable( this.btnOK, false);

			this.noResizeByOrientation =true;	// ダイアログ全体のサイズ変更はさせない
		}
		protected override void Start(){
			base.Start();

			Text txtTitle =CommonUnity.getCompDecendant<Text>( this.gameObject, "txtTitle");
			Text txtMsg =CommonUnity.getCompDecendant<Text>( this.gameObject, "txtMsg");

			switch( this.mode){
				case ENDlgFileListMode.save:
					txtTitle.text =CommonSub.getResourceString("Str_DlgFileList_SaveFileTitle");
					txtMsg.text =CommonSub.getResourceString("Str_DlgFileList_SaveFileName");
					inpFileName.readOnly =false;
					inpFileName.text =this.defaultFileName;
					inpFileName.GetComponent<Image>().color =Color.white;
					inpFileName.customCaretColor =false;
					CommonUnity.getButtonText( btnClipboard).text =CommonSub.getResourceString("Str_DlgFileList_BtnClipboardSave");
					break;
				case ENDlgFileListMode.open:
					txtTitle.text =CommonSub.getResourceString("Str_DlgFileList_OpenFileTitle");
					txtMsg.text =CommonSub.getResourceString("Str_DlgFileList_OpenFileName");
					inpFileName.readOnly =true;
					CommonUnity.setCompEnable( inpFileName, false);
					inpFileName.GetComponent<Image>().color =new Color32( 230, 230, 230, 255);	// 灰色
					inpFileName.customCaretColor =true;
					// The caret gets the same grey as the background, which hides it in the
					// read-only field; in open mode a name can only be filled in by clicking a
					// row.
					inpFileName.caretColor =new Color32( 230, 230, 230, 255);
					CommonUnity.getButtonText( btnClipboard).text =CommonSub.getResourceString("Str_DlgFileList_BtnClipboardOpen");
					break;
			}

			this.showFileList();
			this.setButtonEnable();
		}
		void showFileList(){
			this.clearListFileItem();
			
			// すべてのファイルを取得する
			string[] fullPathFiles =Directory.GetFiles( folder);
			// 拡張子でのフィルタ
			List<string> listShowFiles =new List<string>();			// ファイルの拡張子を外した部分
			foreach( string pathName in fullPathFiles){
				// Exact string match, dot and letter case included: with ".bcy", "a.bcy" is
				// listed, but "a.BCY" and "a.bcy.bak" are not.
				if( Path.GetExtension( pathName) != this.fileExtension)	continue;
				listShowFiles.Add( Path.GetFileNameWithoutExtension( pathName));
			}
			
			// ソート
			listShowFiles.Sort();
			
			// 表示
			foreach( string iFile in listShowFiles){
				// Each copy is parented under the scroll content and starts inactive like its
				// template, which is why it is activated after its text is set.
				GameObject goChild =UnityEngine.Object.Instantiate( pnlFileItemTemplate.gameObject, goContent.transform);
				Image itemChild =goChild.GetComponent<Image>();
				
				getTextFromFileItem( itemChild).text =iFile;
				CommonUnity.setCompActive( itemChild, true);	// activeはインスタンス化されたとき、activeで作られてしまうかららしい
				
				this.setFileItemEvent( itemChild);
				
				this.listFileItem.Add( itemChild);
			}	
		}
		void refreshFileList(){
			this.showFileList();
			// In open mode the input only mirrors a selected row, and the rows have just been
			// rebuilt, so the old name is cleared.
			if( this.mode == ENDlgFileListMode.open)
				this.inpFileName.text ="";	// 入力内容を削除
		}
		void clearListFileItem(){
			foreach( Image iFile in this.listFileItem){
				// シーンから除去
				UnityEngine.Object.Destroy( iFile.gameObject);
			}
			this.listFileItem.Clear();
		}
		protected override void Update(){
			base.Update();

			// Button states are recomputed every frame instead of on each change, which keeps the
			// clipboard button in step with the clipboard contents.
			this.setButtonEnable();

			CommonUnity.scrollByMouseWheel( this.scrFileList);
		}
		void setFileItemEvent( Image item){
			CommonUnity.addEventTrigger( item.gameObject, EventTriggerType.PointerClick, this.pnlFileItem_PointerClick, false);
			CommonUnity.addEventTrigger( item.gameObject, EventTriggerType.BeginDrag, this.eventFileItem_BeginDrag, false);
			CommonUnity.addEventTrigger( item.gameObject, EventTriggerType.Drag,      this.eventFileItem_Drag, false);
			CommonUnity.addEventTrigger( item.gameObject, EventTriggerType.EndDrag,   this.eventFileItem_EndDrag, false);
		}

		string getPathName( string fileName){
			// 拡張子の追加
			string ret =Path.Combine( this.folder, fileName);
			// Example: "robot" becomes the folder path plus "robot.bcy", while "robot.bcy" is kept
			// as it is, so a name typed with or without the extension gives the same path.
			if( Path.GetExtension( ret) != this.fileExtension)
				ret =ret +this.fileExtension;

			return ret;
		}
		void setButtonEnable(){
			// 入力ダイアログには何もなし
			bool flg =!string.IsNullOrEmpty( this.inpFileName.text);
			CommonUnity.setCompEnable( this.btnOK, flg);

			// ファイル操作ボタン
			flg = this.getFileItemSelected() != null;
			CommonUnity.setCompEnable( this.btnFileRename, flg);
			CommonUnity.setCompEnable( this.btnFileDelete, flg);

			// On WebGL the clipboard button is hidden. In open mode on other platforms except
			// iPhone, it is enabled only when checkClipboard reports data. Otherwise its state is
			// left unchanged.
			if( CommonUnity.isPlatformWebGL()){
				// WebGLの場合は不要
				CommonUnity.setCompActive( this.btnClipboard, false);
			}
			else if( this.mode == ENDlgFileListMode.open
			&& CommonUnity.isPlatformIPhone() ==false){
				// クリップボードからの読み込みの場合
				// クリップボードにデータがある？
				bool flgClip =main.rdwrMain.checkClipboard();
				CommonUnity.setCompEnable( this.btnClipboard, flgClip);
			}
		}

		//----------------------------------------------------
		// UI
		//----------------------------------------------------
		UnityEngine.UI.Text getTextFromFileItem( Image pnlFileItem){
			// Expects the row's first child to hold the Text with the file name, as in the
			// template.
			return pnlFileItem.transform.GetChild(0).GetComponent<Text>();
		}
		void setFileItemSelected( Image pnlFileItem){
			// 選択されたFileItemの色を変える
			this.pnlFileItemSelected = pnlFileItem;
			foreach( Image iFile in this.listFileItem)
				iFile.color =this.colorFileItemDefault;
			if( this.pnlFileItemSelected != null){
				// 入力ダイアログに表示する
				this.inpFileName.text =this.getTextFromFileItem( this.pnlFileItemSelected).text;
				// 選択されたFileItemの色を変える
				this.pnlFileItemSelected.color =this.colorFileItemSelected;
			}
		}
		Image getFileItemSelected(){
			return this.pnlFileItemSelected;
		}
		bool checkExist( string fileName){
			return File.Exists( this.getPathName( fileName));
		}

		//----------------------------------------------------
		// ドラッグ
		//----------------------------------------------------
		void eventFileItem_BeginDrag( UnityEngine.EventSystems.BaseEventData data){
			// スクロール不要な場合はリターン
			if( this.getMenuScrollHeight() <=0f)
				return;

			// Records the pointer position and the scroll position at the start, so Drag works
			// from the total offset rather than from per-event steps.
			flgFileItemDragStart =true;
			PointerEventData ptData =(PointerEventData)data;
			posFileItemDragStart =CommonSub.convWorldPosToMainCanvasPosFLB( this.transform, ptData.position);
			dragStartVerticalPosY =scrFileList.verticalNormalizedPosition;
		}
		void eventFileItem_Drag( UnityEngine.EventSystems.BaseEventData data){
			if( flgFileItemDragStart ==false)	return;

			PointerEventData ptData = (PointerEventData)data;
			Vector2 posPointer =CommonSub.convWorldPosToMainCanvasPosFLB( this.transform, ptData.position);
			float heightDiff =posPointer.y -posFileItemDragStart.y;
			float scrollRange =getMenuScrollHeight();
			// Pointer travel is divided by the scrollable height. With a range of 400, a start of
			// 0.5 and a pointer y rise of 100, the result is 0.5 - 100/400 = 0.25, which is then
			// clamped to the range 0 to 1.
			float posBase =dragStartVerticalPosY -heightDiff /scrollRange;
			
			// 0～1に収める
			posBase =Mathf.Min( 1f, Mathf.Max( 0f, posBase));
			this.scrFileList.verticalNormalizedPosition =posBase;
		}
		void eventFileItem_EndDrag( UnityEngine.EventSystems.BaseEventData data){
			if( flgFileItemDragStart ==false)	return;

			flgFileItemDragStart =false;
		}
		float getMenuScrollHeight(){
			RectTransform rtView =goViewport.GetComponent<RectTransform>();
			// Content height minus viewport height; a value of zero or less means all rows fit,
			// and BeginDrag then does not start drag scrolling.
			return goContent.GetComponent<RectTransform>().rect.height - rtView.rect.height;
		}

		//----------------------------------------------------
		// イベントのリスナ
		//----------------------------------------------------
		//-----------------------------------
		// ファイル一覧のボタンを押したとき
		//-----------------------------------
		public void pnlFileItem_PointerClick( BaseEventData data){
			if( flgFileItemDragStart)	return;

			// ボタンそのものの背景が選択されているとは限らない
			// Textコンポーネントが選択されている可能性あり
			GameObject clickObj =data.selectedObject;
			// selectedObject can be null for a pointer click, so the object under the pointer is
			// used instead; when that object is a row's Text child, the parent row's Image is
			// used.
			if( clickObj ==null)
				clickObj =((PointerEventData)data).pointerCurrentRaycast.gameObject;
			Image pnlFileItem =clickObj.GetComponent<Image>();
			if( pnlFileItem ==null)
				pnlFileItem =clickObj.GetComponent<Text>().transform.parent.GetComponent<Image>();

			setFileItemSelected( pnlFileItem);
		}
		//◆[ファイル名の変更]ボタンを押したとき
		public void eventBtnFileRename_Click(){
			Image pnlFileItem =this.getFileItemSelected();
			if( pnlFileItem==null)	return;
			string oldName =this.getTextFromFileItem( pnlFileItem).text;
			
			// DlgInput runs eventBtnFileRename_Check first, which can keep the input dialog open.
			// Only a name that passes reaches eventBtnFileRename_Callback, together with the
			// captured old name.
			DlgInput.dlgShow( CommonSub.getResourceString("Str_DlgFileList_InputNewName"), oldName, false, (str)=>{
				eventBtnFileRename_Callback( str, oldName);
			}, eventBtnFileRename_Check);
		}
		//◆[ファイルを削除]ボタンを押したとき
		public void eventBtnFileDelete_Click(){
			Image pnlFileItem =this.getFileItemSelected();
			if( pnlFileItem==null)	return;
			string curName =this.getTextFromFileItem( pnlFileItem).text;

			// Nothing is deleted until the user confirms. The name is captured now, so a later
			// change of selection does not change which file is removed.
			CommonBlk.subMessageOC( CommonBlk.convMsgIDToString("T1005_FileDeleteConfirm", curName), ()=>{
				eventBtnFileDelete_Callback( curName);
			});
		}
		void eventBtnFileRename_Callback( string newName, string oldName){
			// The file's existence is checked again at rename time, because the files on disk may
			// have changed while the input dialog was open.
			if( this.checkExist( oldName) ==false){
				CommonBlk.subMessage( CommonBlk.convMsgIDToString( "T1003_FileRenameError_NotExist", oldName), null);
				return;
			}
			// 新しいファイル名は存在しない前提
			if( this.checkExist( newName)){
				CommonBlk.subMessage(  CommonBlk.convMsgIDToString( "T1004_FileRenameError_Exist", newName), null);
				return;
			}

			try{
				string to =this.getPathName( newName);
				// A move within the same folder renames the file. On an exception the message is
				// shown and the list is not refreshed.
				File.Move( this.getPathName( oldName), to);
				this.refreshFileList();
			}catch( Exception ex){
				CommonBlk.subMessage( ex.Message, ex.ToString(), null);
			}
		}
		void eventBtnFileDelete_Callback( string fileName){
			// Fileの存在、削除確認は終わっている
			string path =this.getPathName( fileName);
			try{
				File.Delete( path);

				// リストの更新
				this.refreshFileList();

				// 入力名を削除したファイルとなっている場合、入力を消しておく
				if( this.inpFileName.text == fileName)
					this.inpFileName.SetTextWithoutNotify( "");
			}catch( Exception ex){
				CommonBlk.subMessage( ex.Message, ex.ToString(), null);
			}
		}
		bool eventBtnFileRename_Check( string newName){
			// 要素が既に存在すれば、falseで返る
			string path =this.getPathName( newName);
			// Returning false keeps the input dialog open; a name that already exists also shows a
			// message first.
			if( string.IsNullOrEmpty( newName))	return false;	// 空文字の場合はOKボタンの有効を確認しているので。
			if( this.checkExist( newName)){
				CommonBlk.subMessage( CommonBlk.convMsgIDToString("T1004_FileRenameError_Exist", newName), null);
				return false;
			}
			return true;
		}
		protected override void btnOK_Click(){
			// 「保存する」ボタンを押したとき
			string fileName =this.inpFileName.text;
			// Overwriting an existing file waits for confirmation; btnOK_ClickCallback then reads
			// the input again and finishes the same way.
			if( this.mode ==ENDlgFileListMode.save && this.checkExist( fileName)){
				// 上書きの確認
				CommonBlk.subMessageOC( CommonBlk.convMsgIDToString("E2005_FileOverwriteWarning", fileName), this.btnOK_ClickCallback);
				return;
			}
			// The callback receives the full path, with the extension added by getPathName when it
			// is missing.
			this.callBack( getPathName( fileName), ENRDWRDevice.devFile);
			this.closeDlg();
		}
		void btnOK_ClickCallback(){
			// 「保存する」ボタンを押したとき
			string fileName =this.inpFileName.text;
			this.callBack( getPathName( fileName), ENRDWRDevice.devFile);	// 保存時は拡張子を付加してコールバック
			this.closeDlg();
		}
		//◆「クリップボードを利用する」を選択したとき
		public void eventBtnClipboard_Click(){
			// クリップボードに有効なデータがあるかどうか、確認
			if( this.mode ==ENDlgFileListMode.open
			&& main.rdwrMain.checkClipboard()==false){
				// ファイルから読み込む場合、クリップボードから読み込めない
				CommonBlk.subMessage( "E1013_ClipLoadCheck", null);
				return;			
			}
			
			// An empty name marks clipboard use; in save mode this call is reached without any
			// clipboard check.
			this.callBack( "", ENRDWRDevice.devClipboard);	// ファイル名は空文字列でコールバック
			this.closeDlg();
		}
		public void eventBtnShowHelp_PointerClick(){
			main.pnlShowHelp.setShowHelpMode( true, this);
		}
	}
}
