/*
 * Implements a single-line numeric text field on a Unity button, with its own caret, selection
 * highlight and horizontal scrolling. Pointer down puts the caret at the nearest character
 * boundary. Dragging turns that into an inclusive selection, and holding for more than 1.5 seconds
 * asks the main canvas to show the whole text. Key strings from the shared keypad arrive through
 * event_KeyPress, which routes them to insert, backspace, arrow or clipboard handlers; each
 * handler rebuilds the whole string and places the caret again. Caret, selection and scroll
 * position are computed from the text generator's cached character layout, so redraws and scroll
 * resets are queued as counters and carried out by Update a frame or two later. Showing the caret
 * hides the selection, and showing the selection hides the caret.
 */
using ObdeMex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgrammingBlock {

  // InpNumQuavedex.prefab を配置した入力部品がアタッチされるクラス

  public class InpNumQuavedex : Button {

    // 文字挿入の際に使用するキー
    public const string CInpKey_ArrowRight = "Right";
    public const string CInpKey_ArrowLeft = "Left";

    // 入力文字制御文字
    public const string CInput_BS = "BS";
    /// <summary>
    /// These strings and the two arrow strings are matched exactly in event_KeyPress; any other
    /// string, an empty one included, is inserted into the text as typed characters.
    /// </summary>
    public const string CInput_Close = "Close";
    public const string CInput_CtrlC = "Ctrl+C";
    public const string CInput_CtrlX = "Ctrl+X";
    public const string CInput_CtrlV = "Ctrl+V";
    public const string CInput_CtrlA = "Ctrl+A";

    /// <summary>
    /// brinkCaret swaps the caret image between these two colours on every call, which gives the
    /// blink.
    /// </summary>
    private static Color CaretColor_brink_1 = Color.black;
    private static Color CaretColor_brink_2 = Color.white;
    /// <summary>
    /// Set only by createInpNumQuavedex. When true, Start greys the background, and eventGOSelect
    /// and event_KeyPress return at once.
    /// </summary>
    public bool flgReadOnly { get; private set; }

    public Text txtMain;
    private Image imgSelection;
    private Image imgCaret;
    private Image pnlNumQuavedexBase;

    /// <summary>
    /// Read once in Start. getCaretPosX subtracts half of it so that the caret image is centred on
    /// the character boundary.
    /// </summary>
    private float widthImgCaret;  // 文字列の型に依存して大きさが変わるので、プログラム中で変更する
    /// <summary>
    /// Ranges from 0 to the text length inclusive. With "12.5", 0 is before '1' and 4 is after '5';
    /// adjustIxCaret clamps it into that range.
    /// </summary>
    private int ixCaret;  // 文字カーソルの挿入箇所で、0から始まるキー入力箇所を表わすのでなく、「テキストの間」または「テキストの始め」や「テキストの終わり」を示している。
    private bool flgShowCaret;  // 文字カーソルの表示制御フラグ
    private bool flgShowSelection;  // 文字選択用ハイライトの表示制御フラグ
    /// <summary>
    /// selectionFrom and selectionTo are inclusive character indices, with -1 meaning no selection.
    /// Selecting "2." in "12.5" gives 1 and 2.
    /// </summary>
    private int selectionFrom = -1;
    private int selectionTo = -1;
    private const float CPosX_Hide = -10;
    private CanvMain main;
    /// <summary>
    /// Called only from the text setter; SetTextWithoutNotify writes txtMain directly and so skips
    /// it.
    /// </summary>
    private Action<string> callback_OnValueChanged;
    private BlkBase blkParent;

    /// <summary>
    /// Uses realtimeSinceStartup, so the blink timing does not depend on Time.timeScale.
    /// </summary>
    private float lastCaretBrinkTime;
    private const float CInterval_CaretBrink = 0.3f;

    private int cntRedrawCaret;  // スクロール時などで画面が乱れることがあったので再描画を定期的に行うためのカウンター
    /// <summary>
    /// resetBrinkCaret and resetShowSelection set these counters to 2. Update redraws once per
    /// frame while a counter is positive, so each request gives two consecutive redraws on top of
    /// the regular blink.
    /// </summary>
    private int cntRedrawSelection;
    /// <summary>
    /// Set to 2 by scrollTxtResetRequest. scrollTxtReset runs only when the count reaches 0, which
    /// is on the second Update after the last request; a new request restarts the wait.
    /// </summary>
    private int cntScrollTxtRset;  // 表示文字数を内容量によって変更した際はスクロール操作をリセットする必要があるのでそのためのカウンター


    /// <summary>
    /// text として publicアクセスすると、callback_OnValueChanged を呼び出す
    /// </summary>
    public string text {
      get => txtMain.text;
      // Fires the callback on every assignment, even when the value is unchanged. The key handlers
      // assign through here, so every edit is reported.
      set {
        txtMain.text = value;

        if (callback_OnValueChanged != null) {
          callback_OnValueChanged(value);
        }
      }
    }

    // マウスドラッグ時の文字選択開始文字のインデックス保持用
    private int ixPointerDown = -1;

    // 長押しを検知するためのフラグ
    private bool flgPointerDown;
    /// <summary>
    /// Update calls event_PointerMove only when the mouse has moved since this position was stored.
    /// </summary>
    private Vector2 lastPointerPos;
    /// <summary>
    /// Start time of the current press, which event_PointerDownContinue compares against the
    /// long-press threshold.
    /// </summary>
    private float timePointerDown;

    // 静的な生成メソッド

    /// <summary>
    /// 入力部品を作成する
    /// </summary>
    /// <param name="parentTF">親Transform</param>
    /// <param name="nameGO">GameObjectの名前</param>
    /// <param name="blk">処理ブロックのスクリプト</param>
    /// <param name="localPos">作成場所。ローカル座標</param>
    /// <param name="size">サイズ</param>
    /// <param name="flgReadonly">読み込み専用（入力不能）にするならtrue。</param>
    public static InpNumQuavedex createInpNumQuavedex(Transform parentTF, string nameGO, BlkBase blk, Vector2 localPos, Vector2 size, bool flgReadonly = false) {
      // The prefab is looked up by the class name, so the prefab's name must match it.
      GameObject cipGO = CommonUnity.createPrefab(nameof(InpNumQuavedex), parentTF, nameGO);
      RectTransform cipRTF = cipGO.GetComponent<RectTransform>();
      CommonUnity.setRTFSize( cipRTF, size );
      cipRTF.localPosition = new Vector2(localPos.x, localPos.y);

      InpNumQuavedex ipiScrpt = cipGO.GetComponent<InpNumQuavedex>();
      // blkParent may stay null; its only use, in goKeyPress_Close, goes through a
      // null-conditional call.
      ipiScrpt.blkParent = blk;
      // This is assigned after instantiation but before Start runs, and Start is where the
      // background colour is chosen from it.
      ipiScrpt.flgReadOnly = flgReadonly;
      
      return ipiScrpt;
    }

    protected override void Awake() {
      base.Awake();
      main = CanvMain.getCanvMain();

      // Children are found by names equal to these field names, so the prefab needs descendants
      // named imgSelection, imgCaret, txtMain and pnlNumQuavedexBase.
      imgSelection = CommonUnity.getCompDecendant<Image>(gameObject, nameof(imgSelection));
      imgCaret = CommonUnity.getCompDecendant<Image>(gameObject, nameof(imgCaret));
      txtMain = CommonUnity.getCompDecendant<Text>(gameObject, nameof(txtMain));
      pnlNumQuavedexBase = CommonUnity.getCompDecendant<Image>(gameObject, nameof(pnlNumQuavedexBase));
    }

    protected override void Start() {
      base.Start();

      widthImgCaret = imgCaret.GetComponent<RectTransform>().rect.width;

      // Both the caret and the selection start out hidden until the field is selected or pressed.
      setSelection(false, -1, -1);
      setCaret(false, 0);

      // このスクリプトにポインター操作を作成する
      enableEvents(true);

      if (flgReadOnly) {
        GetComponent<Image>().color = Settings.CColor_LightGray;
      } else {
        GetComponent<Image>().color = Color.white;
      }

      // The font size is 58.5% of the component height, truncated. A height of 40 gives 40 × 0.9 ×
      // 0.65 = 23.4, so the size is 23.
      txtMain.fontSize = (int)(GetComponent<RectTransform>().rect.height * 0.9 * 0.65);
    }

    // 文字カーソルの表示状態制御
    private void Update() {
      if (flgShowCaret) {
        // A pending forced redraw blinks at once, without waiting out the 0.3 s interval, and each
        // forced redraw flips the colour as well.
        if (cntRedrawCaret > 0 || Time.realtimeSinceStartup - lastCaretBrinkTime > CInterval_CaretBrink) {
          if (cntRedrawCaret > 0) cntRedrawCaret--;
          lastCaretBrinkTime = Time.realtimeSinceStartup;
          brinkCaret();
        }
      }

      if (flgShowSelection) {
        if (cntRedrawSelection > 0) {
          cntRedrawSelection--;
          showSelection();
        }
      }

      // The drag and the long press are polled here while the left button is held; event_PointerUp
      // clears the flag. Once the threshold has passed, showAllText is called on every frame until
      // release.
      if (flgPointerDown && Input.GetMouseButton(0)) {
        event_PointerDownContinue();
        if (lastPointerPos != (Vector2)Input.mousePosition) {
          lastPointerPos = Input.mousePosition;
          event_PointerMove(Input.mousePosition);
        }
      }

      if (cntScrollTxtRset > 0) {
        cntScrollTxtRset--;
        if (cntScrollTxtRset == 0) {
          scrollTxtReset();
        }
      }
    }

    /// <summary>
    /// マウスやタッチを使った時の処理関数をこのスクリプトにアタッチするための処理
    /// </summary>
    public void enableEvents(bool flgEnable) {
      if (flgEnable) {
        // Only down and up are hooked. Dragging and long presses are detected by polling in
        // Update.
        CommonUnity.addEventTrigger(gameObject, EventTriggerType.PointerDown, event_PointerDown);
        CommonUnity.addEventTrigger(gameObject, EventTriggerType.PointerUp, event_PointerUp);
        // ドラッグやクリックは Select, Deselect で判定して切り替える
      } else {
        CommonUnity.removeEventTrigger(gameObject, EventTriggerType.PointerDown);
        CommonUnity.removeEventTrigger(gameObject, EventTriggerType.PointerUp);
      }
    }

    /// <summary>
    /// 文字選択をするかどうかをセットする
    /// </summary>
    /// <param name="flgShow">表示状態にするならtrue, 非表示にするならfalse。</param>
    /// <param name="selFrom">ハイライト開始地点の文字インデックス。左から数えて0始まり。position ではないので注意。</param>
    /// <param name="selTo">ハイライト終了地点の文字インデックス。左から数えて0始まり。position ではないので注意</param>
    public void setSelection(bool flgShow, int selFrom, int selTo) {
      flgShowSelection = flgShow;

      // 文字選択ハイライトが有効になる場合は、カーソルを非表示にする
      // 先に、カーソル, 選択の順で表示してしまうと、選査されていると誤判定されてしまうため、この処理は必要
      if (flgShowSelection && flgShowCaret) {
        setCaret(false, 0);
      }

      // The indices are stored unvalidated. adjustSelection checks them against the text length
      // only when the highlight is redrawn.
      selectionFrom = selFrom;
      selectionTo = selTo;

      // Hiding takes effect at once through the line below. Showing waits for the redraws queued
      // here, which Update performs.
      resetShowSelection();

      if (!flgShowSelection) {
        imgSelection.setCompActive(false);
      }
    }

    /// <summary>
    /// 選択状態と、選択しているテキストインデックスを取得する。
    /// </summary>
    /// <param name="selFrom">ハイライト開始地点の文字インデックス。左から数えて0始まり。position ではないので注意。</param>
    /// <param name="selTo">ハイライト終了地点の文字インデックス。左から数えて0始まり。position ではないので注意</param>
    /// <returns>選択状態ならtrue</returns>
    public bool getSelection(out int selFrom, out int selTo) {
      // Returns the stored indices even when no selection is shown, so callers should check the
      // return value first.
      selFrom = selectionFrom;
      selTo = selectionTo;
      return flgShowSelection;
    }

    /// <summary>
    /// テキスト全部を選択してハイライト表示する。
    /// </summary>
    public void setSelectionAll() {
      if (getTextLength() == 0) {
        setSelection(false, -1, -1);
        return;
      }

      // The end index is inclusive: for "12.5" the selection is 0 to 3.
      setSelection(true, 0, getTextLength() - 1);
    }

    /// <summary>
    /// 選択ハイライト表示の制御。
    /// </summary>
    private void showSelection() {
      // ハイライトの設定値に矛盾がないか調整する
      adjustSelection();

      // ハイライトの設定値を参照し表示制御
      if (flgShowSelection) {
        // The highlight runs from the left edge of the first selected character to the right edge
        // of the last one, both in base coordinates.
        float posStart = getCharPosXBase(selectionFrom, true);
        float posEnd = getCharPosXBase(selectionTo, false);

        imgSelection.setCompActive(true);
        setImgSelect(posStart, posEnd);
      } else {
        imgSelection.setCompActive(false);
      }
    }

    /// <summary>
    /// ハイライトの再描画をリクエストする。
    /// </summary>
    private void resetShowSelection() {
      cntRedrawSelection = 2;
    }

    /// <summary>
    /// ハイライトの設定値に矛盾がないか確認し、必要なら調整する。
    /// </summary>
    private void adjustSelection() {
      if (!flgShowSelection)
        return;

      // Example with text "12": from 1 and to 5 clamps to to = 1, and the selection stays shown. A
      // from of 3 hides it, and so does any from greater than to after clamping.
      if (selectionFrom >= getTextLength()) {
        flgShowSelection = false;
      }

      if (selectionTo >= getTextLength()) {
        selectionTo = getTextLength() - 1;
      }
      if (selectionFrom > selectionTo) {
        flgShowSelection = false;
      }
    }

    /// <summary>
    /// ハイライトのUIを調整する。
    /// </summary>
    /// <param name="posStart">文字のスタンダートメソッドで示されるローカル座標で、文字列の始めを指す座標</param>
    /// <param name="posEnd">文字のスタンダートメソッドで示されるローカル座標で、文字列の終わりを指す座標</param>
    private void setImgSelect(float posStart, float posEnd) {
      // ハイライトの幅を調整する
      RectTransform rtfSelect = imgSelection.GetComponent<RectTransform>();
      rtfSelect.setRTFWidth(posEnd - posStart);
      rtfSelect.setTFLocalPosX(posStart);
    }

    /// <summary>
    /// キー挿入箇所の位置をセットする
    /// </summary>
    /// <param name="flgShow">表示状態にするならtrue, 表示しないならfalse</param>
    /// <param name="ix">カーソルのxインデックス。0を左端とし右に挿入する。-1 なら現在の位置を維持する。</param>
    public void setCaret(bool flgShow, int ix) {
      flgShowCaret = flgShow;

      // 文字カーソルが画面に表示される場合や、移動後に表示される場合は、文字選択ハイライトを無効にする
      if (flgShowCaret) {
        if (flgShowSelection) {
          setSelection(false, -1, -1);
        }

        // -1 keeps the current index. Any other value, even one out of range, is stored and then
        // clamped, so arrow moves past either end stop at that end.
        if (ix != -1 ) {
          ixCaret = ix;
        }

        adjustIxCaret();
      }

      // Redraws are queued whether the caret is being shown or hidden.
      resetBrinkCaret();
      if (!flgShowCaret) {
        imgCaret.setCompActive(false);
      }
    }

    /// <summary>
    /// 文字カーソルまばたき画面制御の決められた周期ごとに呼び出される。
    /// </summary>
    private void brinkCaret() {
      if (flgShowCaret) {
        // 文字を消していく場合、カーソルの引き左わたりで TextGenerator が文字カーソル重複なしのデータを出力してくることへのケア
        adjustIxCaret();

        float posx = getCaretPosX();
        imgCaret.setCompActive(true);
        imgCaret.transform.setTFLocalPosX(posx);

        if (imgCaret.color != CaretColor_brink_1) {
          imgCaret.color = CaretColor_brink_1;
        } else {
          imgCaret.color = CaretColor_brink_2;
        }
      } else {
        imgCaret.setCompActive(false);
      }
    }

    /// <summary>
    /// 文字カーソルの描画を更新するためのリクエスト
    /// </summary>
    private void resetBrinkCaret() {
      cntRedrawCaret = 2;
    }

    /// <summary>
    /// 文字入力位置のローカル座標を得る
    /// </summary>
    private float getCaretPosX() {
      float posx = 0;

      if (flgShowCaret) {
        // The left edge of the character at ixCaret, converted to base coordinates through the
        // text's current scroll offset.
        posx = getCharPosXBase(ixCaret, true) - widthImgCaret / 2;
      }

      return posx;
    }

    /// <summary>
    /// 文字カーソルのインデックスを調整する
    /// </summary>
    private void adjustIxCaret() {
      // Keeps ixCaret between 0 and the text length, inclusive, so a caret after the last
      // character is allowed.
      ixCaret = CommonSub.limitValue(ixCaret, 0, getTextLength());
    }

    /// <summary>
    /// ixCharで表される文字の位置を、右もしくは左に揃えるようにテキストコンポーネントの位置をずらす。表示文字制御処理の起点
    /// </summary>
    /// <param name="align">アラインを右もしくは左に揃える</param>
    /// <param name="ixChar">揃える文字の文字列上の位置</param>
    private void scrollTxtByPosChar(ENScrollPosAlign align, int ixChar) {
      // Right alignment shifts the text so that the right edge of ixChar lands on the base width.
      // With a base of 100 and that edge at 130, the text's local x becomes -30.
      if (align == ENScrollPosAlign.right) {
        float posEnd = getCharPosXTxt(ixChar, false);
        txtMain.transform.setTFLocalPosX(getBaseWidth() - posEnd);
        return;
      } 
        
      float posStart = getCharPosXTxt(ixChar, true);

      // For left alignment a character that sticks out left of the text's origin is brought to the
      // left edge; otherwise the text stays at its origin.
      if (-posStart > 0) {
        txtMain.transform.setTFLocalPosX(-posStart);
        return;
      }
      txtMain.transform.setTFLocalPosX(0);
    }

    /// <summary>
    /// 表示文字の制御に関する初期化処理をキューする
    /// </summary>
    private void scrollTxtResetRequest() {
      cntScrollTxtRset = 2;
    }

    /// <summary>
    /// 表示文字の制御に関する初期化
    /// </summary>
    private void scrollTxtReset() {
      void scrollTxtAlignRight() {
        scrollTxtByPosChar(ENScrollPosAlign.right, text.Length - 1);
      }

      void scrollTxtAlignLeft() {
        scrollTxtByPosChar(ENScrollPosAlign.left, 0);
      }

      // テキストコンポーネントの幅 innerwidth ならば、右揃えスクロール制御とする。
      if (getTextWidth() <= getBaseWidth()) {
        scrollTxtAlignRight();
        return;
      }

      // テキストコンポーネントの幅 innerwidth を超えて、「e」を書いた場合は右揃えスクロール制御とする。
      int ixE = text.IndexOf("E");
      if (ixE == -1) {
        ixE = text.IndexOf("e");
      }

      // Without a decimal point, or when an exponent is present, the number keeps right alignment.
      int ixPoint = text.IndexOf(".");
      if (ixPoint == -1
        || ixE != -1) {
        scrollTxtAlignRight();
        return;
      }

      // ixPointPos.x は文字列始端位置より左側にはみでる座標のため、マイナスで表現される
      float ixPointPos = getCharPosXTxt(ixPoint, true);
      // Example with a base of 100 and a text width of 150. A point position of -70 gives 80 <
      // 100, so the text is left-aligned. At -40 the sum is 110, so the integer part is
      // right-aligned to end at the character before the point.
      if (getTextWidth() + ixPointPos < getBaseWidth()
        || ixPoint == 0) {
        // 小数点より左のテキストが、テキストコンポーネントの幅 innerwidth 未満の場合は左揃えスクロール制御とする。
        scrollTxtAlignLeft();
        return;
      }

      // 小数点の手前までを右揃えスクロール制御とする。
      scrollTxtByPosChar(ENScrollPosAlign.right, ixPoint - 1);
    }

    /// <summary>
    /// 入力コンポーネントの中では、文字列の始端は左端よりある程度左側にはみ出すことがある。
    /// 入力コンポーネントの中心を左端としたベースの位置で入力位置を取るため、文字列の位置が、はみ出し分を加味した左端よりあるが左側にいくと、文字入力位置が -1 となってしまうため、その補正をする。
    /// 実際は文字入力位置がある程度大きな原因で起こる。
    /// </summary>
    /// <param name="posX">ベースの座標</param>
    /// <returns>文字インデックス</returns>
    private int getCharIxFromPosXBase(float posX) {
      // Converts into text coordinates first, because the hit test reads the generator's layout,
      // which does not move when the text is scrolled.
      return getCharIxFromPosXTxt(convBasePosXToTxtPosX(posX));
    }

    /// <summary>
    /// Returns the first character whose midpoint lies right of posX, or the text length when there
    /// is none. The count is capped by the generator's character count. With characters at 0 and
    /// 10, each 10 wide, posX = 12 passes midpoint 5 and stops at midpoint 15, giving boundary 1.
    /// </summary>
    private int getCharIxFromPosXTxt(float posX) {
      IList<UICharInfo> cl = txtMain.cachedTextGenerator.characters;

      int ixHit = 0;
      for (; ixHit < getTextLength(); ixHit++) {
        if (ixHit >= cl.Count) {
          break;
        }

        UICharInfo charInfo = convUICharInfoToLocalExtent(cl[ixHit]);
        if (posX < charInfo.cursorPos.x + charInfo.charWidth / 2) {
          break;
        }
      }

      return ixHit;
    }

    /// <summary>
    /// 入力コンポーネントの中心を左端としたベースの位置を、テキストコンポーネントの左端を原点とした座標に変換する。
    /// </summary>
    private float convBasePosXToTxtPosX(float posX) {
      // The text's local x is the scroll offset, so this and convTxtPosXToBasePosX are exact
      // inverses.
      return posX - txtMain.transform.localPosition.x;
    }

    /// <summary>
    /// テキストコンポーネントの左端を原点とした座標を、入力コンポーネントの中心を左端としたベースの位置に変換する。
    /// </summary>
    private float convTxtPosXToBasePosX(float posX) {
      return posX + txtMain.transform.localPosition.x;
    }

    /// <summary>
    /// 指定した文字レイアウトの端の位置を得る。座標は【テキストコンポーネントの左端を原点とした座標】であることに注意する。
    /// </summary>
    /// <param name="charIx">テキストの文字列カウンタの添え字</param>
    /// <param name="flgStart">開始地点を返すならtrue, 終了地点を返すならfalse。</param>
    /// <returns>座標</returns>
    private float getCharPosXTxt(int charIx, bool flgStart) {
      // Returns 0 for empty text, an index out of range, or an index the generator has no entry
      // for.
      if (getTextLength() == 0)
        return 0;

      if (charIx >= getTextLength())
        return 0;

      if (charIx < 0)
        return 0;

      var charsInfo = txtMain.cachedTextGenerator.characters;

      if (charIx >= charsInfo.Count)
        return 0;

      UICharInfo charInfo = convUICharInfoToLocalExtent(charsInfo[charIx]);

      float posx;
      if (flgStart) {
        posx = charInfo.cursorPos.x;
      } else {
        posx = charInfo.cursorPos.x + charInfo.charWidth;
      }

      return posx;
    }

    /// <summary>
    /// 文字モノのフォントサイズに依存した座標から、入力コンポーネントの縮尺に依存した座標に変換する
    /// </summary>
    private float getCharPosXBase(int charIx, bool flgStart) {
      return convTxtPosXToBasePosX(getCharPosXTxt(charIx, flgStart));
    }

    /// <summary>
    /// テキストコンポーネントに依存するレイアウト変換である、charInfo.cursorPos 等に使用される原点座標の設定と、charWidthのテキストコンポーネント幅に依存する座標補正をする。
    /// </summary>
    /// <param name="charInfo">変換前の文字情報</param>
    /// <returns>変換後の文字情報</returns>
    private UICharInfo convUICharInfoToLocalExtent(UICharInfo charInfo) {
      // The generator's layout is rescaled to the RectTransform. With a rect width of 200, an
      // extents width of 100 and x -50, a character at cursor -20 with width 8 becomes (-20 + 50)
      // × 2 = 60, with width 16.
      float scale = txtMain.GetComponent<RectTransform>().rect.width / txtMain.cachedTextGenerator.rectExtents.width;

      charInfo.cursorPos.x = (charInfo.cursorPos.x - txtMain.cachedTextGenerator.rectExtents.x) * scale;
      charInfo.charWidth *= scale;

      return charInfo;
    }

    private int getTextLength() {
      return text.Length;
    }

    public float getTextWidth() {
      // The width the text would need unclipped, which the scroll logic compares with
      // getBaseWidth.
      return txtMain.preferredWidth;
    }

    public float getBaseWidth() {
      return pnlNumQuavedexBase.GetComponent<RectTransform>().rect.width;
    }

    /// <summary>
    /// 値の代入時に、コールバック呼び出しなどをしない
    /// </summary>
    public void SetTextWithoutNotify(string txt) {
      // Clears the selection and queues a scroll reset, but leaves the caret index for the next
      // blink to clamp.
      txtMain.text = txt;
      setSelection(false, -1, -1);
      scrollTxtResetRequest();
    }

    /// <summary>
    /// キーボードの表示状態を切り替える
    /// </summary>
    /// <param name="flgShow">表示するならtrue</param>
    private void showKeyboard(bool flgShow) {
      // The keypad is shared, so this field is passed as the new target.
      main.inpNumQuavedexKeyboard.showKeyboard(flgShow, this);
    }

    private void goKeyPress_Char(string strKey) {
      string newtxt = "";
      int ixNextCaret;

      // Example: "12.5" with selection 1 to 2 and key "9" gives "1" + "9" + "5" = "195", with the
      // caret at 2. With no caret and no selection, the key is appended.
      if (flgShowSelection) {
        newtxt += getTextFromTo(0, selectionFrom - 1);
        newtxt += strKey;
        ixNextCaret = newtxt.Length;
        newtxt += getTextFromTo(selectionTo + 1, getTextLength() - 1);

      } else if (flgShowCaret) {
        newtxt += getTextFromTo(0, ixCaret - 1);
        newtxt += strKey;
        ixNextCaret = newtxt.Length;
        newtxt += getTextFromTo(ixCaret, getTextLength() - 1);

      } else {
        newtxt += text;
        newtxt += strKey;
        ixNextCaret = newtxt.Length;

      }

      text = newtxt;
      // Showing the caret also clears any selection, so the replaced range is no longer
      // highlighted.
      setCaret(true, ixNextCaret);

      // テキストボックスを左揃えまでスクロールするのを防ぎます。
      // コメント : チェックすると、右揃えなのに左揃えで表示されないよう、新しい文字が増える操作をした際に、右揃え制御リセットの呼び出しを行うようにしています　
      if (getTextWidth() < getBaseWidth()) {
        scrollTxtResetRequest();
      }
    }

    private void goKeyPress_Backspace() {
      string newtxt = "";
      int ixNextCaret;

      if (flgShowSelection) {
        // An empty insertion over a selection deletes exactly the selected characters.
        goKeyPress_Char("");
        return;
      } 
        
      if (flgShowCaret) {
        if (ixCaret == 0) {
          CommonBlk.soundCommonBeep();
          return;
        }
        // The character before the caret is dropped. "125" with the caret at 2 becomes "1" + "5",
        // with the caret at 1.
        newtxt += getTextFromTo(0, ixCaret - 2);
        ixNextCaret = newtxt.Length;
        newtxt += getTextFromTo(ixCaret, getTextLength() - 1);

      } else {
        return;
      }

      text = newtxt;
      setCaret(true, ixNextCaret);
    }

    private void goKeyPress_Arrow(string arrow) {
      if (flgShowSelection) {
        // From a selection, Right puts the caret just after its last character and Left puts it at
        // its first.
        if (arrow == CInpKey_ArrowRight) {
          setCaret(true, selectionTo + 1);
        } else {
          setCaret(true, selectionFrom);
        }

      } else if (flgShowCaret) {
        if (arrow == CInpKey_ArrowRight) {
          setCaret(true, ixCaret + 1);
        } else {
          setCaret(true, ixCaret - 1);
        }

      }

      if (arrow == CInpKey_ArrowRight) {
        // After the move, the text scrolls only when the caret boundary has left the visible base,
        // to the right or to the left.
        if (getCharPosXBase(ixCaret, true) > getBaseWidth()) {
          scrollTxtByPosChar(ENScrollPosAlign.right, ixCaret);
        }
      } else {
        if (getCharPosXBase(ixCaret, true) < 0) {
          scrollTxtByPosChar(ENScrollPosAlign.left, ixCaret);
        }
      }
    }

    private void goKeyPress_Close() {
      showKeyboard(false);

      // フォーカスオブジェクトをなしにする。これしないと、プレイモードおかしくなります。ボタンからinpに飛んで大丈夫。
      EventSystem.current.SetSelectedGameObject(null);

      // Leaves the parent block's large edit mode when a parent block was given.
      blkParent?.setLargeEditMode(ENOnOffToggle.off);
    }

    private void goKeyPress_Ctrl(string ctrlKey) {
      switch (ctrlKey) {
        // クリップボードにコピー
        case CInput_CtrlC: {
          if (!flgShowSelection) {
            break;
          }
          // Copies the inclusive selected range; without a selection, Ctrl+C and Ctrl+X do
          // nothing.
          string cpstr = getTextFromTo(selectionFrom, selectionTo);
          CommonUnity.setClipboard(cpstr);
          break;
        }
        // クリップボードをカット
        case CInput_CtrlX: {
          if (!flgShowSelection) {
            break;
          }
          string cpstr = getTextFromTo(selectionFrom, selectionTo);
          CommonUnity.setClipboard(cpstr);
          goKeyPress_Char("");
          break;
        }
        // クリップボードをペースト
        case CInput_CtrlV: {
          string cpstr = CommonUnity.getClipboard();
          // Only clipboard text that parses as a double is pasted, and it is inserted unchanged.
          // "1e3" is accepted and "abc" is ignored.
          if (double.TryParse(cpstr, out double test)) {
            goKeyPress_Char(cpstr);
          }
          break;
        }
      }
    }

    /// <summary>
    /// Both ends are inclusive and clamped to the text. For "12.5", (2, 9) gives ".5", (-3, 1)
    /// gives "12" and (5, 9) gives "".
    /// </summary>
    private string getTextFromTo(int ixFrom, int ixTo) {
      if (ixFrom > ixTo)
        return "";

      ixFrom = Math.Max(ixFrom, 0);
      ixTo = Math.Max(ixTo, 0);
      if (getTextLength() <= ixFrom)
        return "";
      if (getTextLength() <= ixTo) {
        ixTo = getTextLength() - 1;
      }

      return text.Substring(ixFrom, ixTo - ixFrom + 1);
    }

    public void setValueChangedCallback(Action<string> callback) {
      // Replaces any earlier callback; passing null stops notifications.
      callback_OnValueChanged = callback;
    }

    // マウスが入力部品上でクリック（長押し含む）されたときに実行する処理
    public void event_PointerDown(BaseEventData data) {
      flgPointerDown = true;
      timePointerDown = Time.realtimeSinceStartup;

      PointerEventData pd = (PointerEventData)data;
      lastPointerPos = pd.position;
      // The press position is converted into the base panel's local space, where the hit test
      // expects base coordinates.
      Vector2 posPD = pnlNumQuavedexBase.GetComponent<RectTransform>().
        InverseTransformPoint(pd.position);

      // Kept as the anchor that event_PointerMove measures drags from.
      ixPointerDown = getCharIxFromPosXBase(posPD.x);

      setCaret(true, ixPointerDown);
    }

    // マウスやタッチが入力部品上で離されたときに実行する処理
    public void event_PointerUp(BaseEventData data) {
      // Only ends the polling in Update; the caret or selection made during the drag stays.
      flgPointerDown = false;
    }

    // ドラッグされた場合に行う処理
    private void event_PointerMove(Vector2 position) {
      Vector2 posev = pnlNumQuavedexBase.GetComponent<RectTransform>().InverseTransformPoint(position);
      int ixMouse = getCharIxFromPosXBase(posev.x);

      // Returning to the anchor boundary collapses the drag back to a plain caret.
      if (ixPointerDown == ixMouse) {
        setCaret(true, ixPointerDown);
        return;
      }

      if (ixPointerDown < ixMouse) {
        if (posev.x > getBaseWidth()) {
          scrollTxtByPosChar(ENScrollPosAlign.right, ixMouse);
        }

        // Boundaries are turned into inclusive character indices: anchor 1 and mouse 3 select
        // characters 1 and 2. The branch below mirrors this for leftward drags.
        setSelection(true, ixPointerDown, ixMouse - 1);
        return;
      }

      // Dragging past the left edge scrolls so that the character under the mouse becomes visible.
      if (posev.x < 0) {
        scrollTxtByPosChar(ENScrollPosAlign.left, ixMouse);
      }

      setSelection(true, ixMouse, ixPointerDown - 1);
      return;
    }

    private void event_PointerDownContinue() {
      float CInterval_LongClick = 1.5f;  // 1.5秒で長押しとする
      if (Time.realtimeSinceStartup - timePointerDown > CInterval_LongClick) {
        main.pnlNumQuavedexShowAll.showAllText(true, this);
      }
    }

    public void eventGOSelect() {
      if (flgReadOnly) {
        return;
      }

      showKeyboard(true);

      // A non-empty field gets everything selected, so typing replaces it; an empty field just
      // gets the caret.
      if (getTextLength() > 0) {
        setSelectionAll();
        return;
      }
      setCaret(true, 0);
    }

    public void eventGODeselect() {
      // The scroll reset is queued so that the text returns to its resting alignment once focus
      // leaves.
      scrollTxtResetRequest();

      // Caret and selection are cleared even for read-only fields; the keypad is hidden only for
      // editable ones, since only those open it.
      setCaret(false, -1);
      setSelection(false, -1, -1);

      if (flgReadOnly) {
        return;
      }

      showKeyboard(false);

      return;
    }

    /// <summary>
    /// このスクリプトに登録された文字入力であることが確認された後で呼び出される。
    /// 文字の転記と、表示位置の調整を行う。
    /// </summary>
    /// <param name="key">この文字列が入力された。システムが作っている文字列が渡っている。</param>
    public void event_KeyPress(string key) {
      // Read-only fields ignore every key, Close included.
      if (flgReadOnly) {
        return;
      }

      switch (key) {
        case CInput_BS: {
          goKeyPress_Backspace();
          break;
        }

        case CInput_Close: {
          goKeyPress_Close();
          break;
        }

        case CInpKey_ArrowRight:
        case CInpKey_ArrowLeft: {
          goKeyPress_Arrow(key);
          break;
        }

        case CInput_CtrlX:
        case CInput_CtrlA: // 未実装
        case CInput_CtrlV:
        case CInput_CtrlC: {
          goKeyPress_Ctrl(key);
          break;
        }

        default: {
          goKeyPress_Char(key);
          break;
        }

      }
    }

    private enum ENScrollPosAlign {
      right,
      left,
    }
  }
}
