/*
 * Shows a modal-style message box with a title, a message, an optional long detail text and one of
 * several button sets, then reports the pressed button through a callback. dlgShow creates the
 * dialog object through DlgCommon.createDlg and stores the texts, button set and callback on its
 * DlgMessage component. Awake looks up the child controls and wires the Yes, No and Copy clicks.
 * Start then copies the stored values into those controls, resizes the panel when there is detail
 * text and hides the buttons the chosen set does not use. Each result button invokes the callback,
 * if any, and then closes the dialog.
 */
namespace ProgrammingBlock
{
  using ObdeMex;
  using UnityEngine;
  using UnityEngine.UI;

  /// <summary>
  /// メッセージダイアログ
  /// </summary>
  public class DlgMessage : DlgCommon
  {
    /// <summary>ダイアログ表示</summary>
    public static GameObject dlgShow(string title, string msg, string detail, ENMessageButton buttons, System.Action<ENDialogResult> callBack = null)
    {
      GameObject pfDlg = DlgCommon.createDlg("DlgMessage");
      DlgMessage dlg = pfDlg.GetComponent<DlgMessage>();
      // These values are read only in Start and in the click handlers, not in Awake, so setting
      // them right after creation is enough for them to appear.
      dlg.title = title;
      dlg.msg = msg;
      dlg.detail = detail;
      dlg.buttons = buttons;
      dlg.callBack = callBack;
      return pfDlg;
    }

    /// <summary>プレハオブジェクト</summary>
    private static GameObject pf
    {
      get;
      set;
    }

    /// <summary>タイトル</summary>
    private string title;

    /// <summary>メッセージ</summary>
    private string msg;

    /// <summary>詳細</summary>
    private string detail;

    /// <summary>YESボタン</summary>
    private Button btnYes;

    /// <summary>NOボタン</summary>
    private Button btnNo;

    /// <summary>COPYボタン</summary>
    private Button btnCopy;

    /// <summary>タイトル</summary>
    private Text txtTitle;

    /// <summary>メッセージ</summary>
    private Text txtMessage;

    /// <summary>メッセージスクロール</summary>
    private ScrollRect scrMessage;

    /// <summary>詳細</summary>
    private Text txtDetail;

    /// <summary>詳細タイトル</summary>
    private Text txtDetailTitle;

    /// <summary>詳細スクロール</summary>
    private ScrollRect scrDetail;

    /// <summary>ボタン種類</summary>
    private ENMessageButton buttons;

    /// <summary>コールバック関数</summary>
    private System.Action<ENDialogResult> callBack;

    /// <summary>
    /// awake
    /// </summary>
    protected override void Awake()
    {
      // The string arguments name the controls looked up under this dialog, so they must match the
      // dialog prefab's hierarchy.
      base.Awake();

      // コンポーネントを作る
      this.btnYes = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnYES");
      this.btnNo = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnNO");
      this.btnCopy = CommonUnity.getCompDecendant<Button>(this.gameObject, "btnCopy");
      this.txtTitle = CommonUnity.getCompDecendant<Text>(this.gameObject, "txtTitle");
      this.scrMessage = CommonUnity.getCompDecendant<ScrollRect>(this.gameObject, "scrMessage");
      this.txtMessage = CommonUnity.getCompDecendant<Text>(this.gameObject, "txtMessage");
      this.txtDetail = CommonUnity.getCompDecendant<Text>(this.gameObject, "txtDetail");
      this.txtDetailTitle = CommonUnity.getCompDecendant<Text>(this.gameObject, "txtDetailTitle");
      this.scrDetail = CommonUnity.getCompDecendant<ScrollRect>(this.gameObject, "scrDetail");

      // 各編集部品にイベントを追加する
      this.btnYes.onClick.AddListener(this.btnYES_Click);
      this.btnNo.onClick.AddListener(this.btnNO_Click);
      this.btnCopy.onClick.AddListener(this.btnCopy_Click);
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    protected override void Start()
    {
      base.Start();

      // メッセージダイアログを表示する
      this.txtTitle.text = this.title;
      this.txtMessage.text = this.msg;
      // Detail longer than 15000 characters is cut. For example, 20000 characters become the first
      // 15000, a CRLF and the localized overflow notice. Shorter or null detail is shown
      // unchanged.
      if(this.detail != null && this.detail.Length > 15000){
        this.txtDetail.text = this.detail.Substring(0, 15000) + "\r\n"
          + CommonSub.getResourceString("Str_DlgMessage_DetailOver");
      }else{
        this.txtDetail.text = this.detail;
      }
      // This test uses the stored detail rather than the cut text, so null and an empty string
      // both hide the detail title and its scroll area.
      if(string.IsNullOrEmpty(this.detail)){
        // 詳細が空なら詳細を消す
        CommonUnity.setCompActive(this.txtDetailTitle, false);
        CommonUnity.setCompActive(this.scrDetail, false);
      }else{
        // 高さが足りなければ足りるように広げる
        RectTransform rtf = this.pnlDialog.GetComponent<RectTransform>();
        // The panel's anchored height grows by half, capped at the full height, and is re-centered
        // on 0.5. For example, anchors 0.2 to 0.8 give a size of 0.6, which becomes 0.9 and yields
        // anchors 0.05 to 0.95.
        float size = rtf.anchorMax.y - rtf.anchorMin.y;
        size = Mathf.Min(1, size * 1.5f);
        CommonUnity.setRTFAnchors(rtf, null, 0.5f + size / 2, null, 0.5f - size / 2);
        // 詳細スクロール位置を設定する。高さが足りなければ足りるようにする
        CommonUnity.setCompActive(this.txtDetailTitle, true);
        CommonUnity.setCompActive(this.scrDetail, true);
        RectTransform rtfMessage = this.scrMessage.GetComponent<RectTransform>();
        RectTransform rtfDetailTitle = this.txtDetailTitle.GetComponent<RectTransform>();
        // The message scroll area's lower anchor is placed 0.01 above the top anchor of the detail
        // title, so the message ends just above the detail section.
        CommonUnity.setRTFAnchors(rtfMessage, null, null, null, rtfDetailTitle.anchorMax.y + 0.01f);
      }
      // An enum value not listed here leaves every button as the prefab has it.
      switch(this.buttons){
      case ENMessageButton.OKOnly:
        // OKのみ
        CommonUnity.setCompActive(this.btnCancel, false);
        CommonUnity.setCompActive(this.btnYes, false);
        CommonUnity.setCompActive(this.btnNo, false);
        // With OK alone, Copy stays visible and OK moves to the horizontal center.
        CommonUnity.setTFLocalPosX(this.btnOK.transform, 0);    // 中央に置く
        break;
      case ENMessageButton.OKCancel:
        // OK,Cancel
        CommonUnity.setCompActive(this.btnYes, false);
        CommonUnity.setCompActive(this.btnNo, false);
        CommonUnity.setCompActive(this.btnCopy, false);
        break;
      case ENMessageButton.YesNoCancel:
        // Yes,No,Cancel
        CommonUnity.setCompActive(this.btnOK, false);
        CommonUnity.setCompActive(this.btnCopy, false);
        // Cancel is placed at the mirror image of Yes's x position.
        CommonUnity.setTFLocalPosX(this.btnCancel.transform, -this.btnYes.transform.localPosition.x);    // Okと反転させる
        break;
      }
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    protected override void Update()
    {
      base.Update();
    }

    /// <summary>
    /// [OK]ボタンの押下
    /// </summary>
    protected override void btnOK_Click()
    {
      // The callback runs before the dialog closes, so it can still act while this dialog exists.
      if(this.callBack != null) this.callBack(ENDialogResult.ok);
      this.closeDlg();
    }

    /// <summary>
    /// [YES]ボタンの押下
    /// </summary>
    private void btnYES_Click()
    {
      if(this.callBack != null) this.callBack(ENDialogResult.yes);
      this.closeDlg();
    }

    /// <summary>
    /// [NO]ボタンの押下
    /// </summary>
    private void btnNO_Click()
    {
      if(this.callBack != null) this.callBack(ENDialogResult.no);
      this.closeDlg();
    }

    /// <summary>
    /// [COPY]ボタンの押下
    /// </summary>
    public void btnCopy_Click()
    {
      // The clipboard receives the full detail text, including any part that Start cut from the
      // display.
      string clip = this.msg;
      if(!string.IsNullOrEmpty(this.detail)) clip += "\r\n" + this.detail;
      CommonUnity.setClipboard(clip);
    }
  }
}
