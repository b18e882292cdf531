/*
 * Implements a numeric keypad panel that sends key strings to one InpNumQuavedex target at a time,
 * either from its own buttons through eventBtn_Click or from physical keys polled in Update while
 * it is shown. Showing the keypad brings it to the front at a position chosen so it does not cover
 * the target. Hiding moves it off to the left, and a hide request from any field other than the
 * current target is ignored. Both input paths share one 0.1 s debounce before calling the target's
 * event_KeyPress.
 */
using ObdeMex;
using UnityEngine;

namespace ProgrammingBlock {
  public class InpNumQuavedexKeyboard : MonoBehaviour {

    // 実機と違う、ボタンの押しのイベント判定
    private InpNumQuavedex inpTarget;  // このキーボードに入力を依頼している入力部品
    /// <summary>
    /// Gates checkPhysicalKey, so physical keys reach a field only while the keypad is shown.
    /// </summary>
    private bool showStatus;
    /// <summary>
    /// Shared by on-screen buttons and physical keys, so a key press right after a button tap is
    /// dropped.
    /// </summary>
    private float timeLastClick;  // ボタンを押した時間。短時間クリック操作を検知して、意図しない操作を防ぐ目的

    /// <summary>
    /// Digits, period and minus come from both the top row and the numeric keypad; Backspace and
    /// Escape map to control strings. Only the first match in a frame is sent.
    /// </summary>
    private STPhysicalKey[] physicalKeys = new STPhysicalKey[] {
        new STPhysicalKey(KeyCode.Alpha0, "0"),
        new STPhysicalKey(KeyCode.Alpha1, "1"),
        new STPhysicalKey(KeyCode.Alpha2, "2"),
        new STPhysicalKey(KeyCode.Alpha3, "3"),
        new STPhysicalKey(KeyCode.Alpha4, "4"),
        new STPhysicalKey(KeyCode.Alpha5, "5"),
        new STPhysicalKey(KeyCode.Alpha6, "6"),
        new STPhysicalKey(KeyCode.Alpha7, "7"),
        new STPhysicalKey(KeyCode.Alpha8, "8"),
        new STPhysicalKey(KeyCode.Alpha9, "9"),
        new STPhysicalKey(KeyCode.Period, "."),
        new STPhysicalKey(KeyCode.Minus, "-"),
        new STPhysicalKey(KeyCode.Keypad0, "0"),
        new STPhysicalKey(KeyCode.Keypad1, "1"),
        new STPhysicalKey(KeyCode.Keypad2, "2"),
        new STPhysicalKey(KeyCode.Keypad3, "3"),
        new STPhysicalKey(KeyCode.Keypad4, "4"),
        new STPhysicalKey(KeyCode.Keypad5, "5"),
        new STPhysicalKey(KeyCode.Keypad6, "6"),
        new STPhysicalKey(KeyCode.Keypad7, "7"),
        new STPhysicalKey(KeyCode.Keypad8, "8"),
        new STPhysicalKey(KeyCode.Keypad9, "9"),
        new STPhysicalKey(KeyCode.KeypadPeriod, "."),
        new STPhysicalKey(KeyCode.KeypadMinus, "-"),
        new STPhysicalKey(KeyCode.Backspace, InpNumQuavedex.CInput_BS),
        new STPhysicalKey(KeyCode.Escape, InpNumQuavedex.CInput_Close),
    };

    /// <summary>
    /// Checked after physicalKeys and only while either Control key is held.
    /// </summary>
    private STPhysicalKey[] physicalKeysWithControl = new STPhysicalKey[] {
        new STPhysicalKey(KeyCode.C, InpNumQuavedex.CInput_CtrlC),
        new STPhysicalKey(KeyCode.V, InpNumQuavedex.CInput_CtrlV),
        new STPhysicalKey(KeyCode.X, InpNumQuavedex.CInput_CtrlX),
    };

    private struct STPhysicalKey {
      public KeyCode keycode;
      public string inpString;
      public STPhysicalKey(KeyCode keycode, string inpString) {
        this.keycode = keycode;
        this.inpString = inpString;
      }
    }

    private void Awake() {

    }

    private void Start() {
      // inpTarget is still null here, so the target check passes and the keypad starts out hidden.
      showKeyboard(false, inpTarget);
    }

    private void Update() {
      checkPhysicalKey();
    }

    /// <summary>
    /// キーボード表示の制御
    /// </summary>
    /// <param name="flgShow">表示するならtrue</param>
    /// <param name="inpTarget">キーボードにたいしてキー入力を依頼する入力部品</param>
    public void showKeyboard(bool flgShow, InpNumQuavedex inpTarget) {
      // 別な入力部品 b からキーボード A の表示要求がされたとき、
      // a からすでに キーボードの表示要求前にキーボード A の表示中に非表示要求が来ていたら、
      // 非表示要求を無視して、b のキーボードを継続表示する
      // 低速端末向けに、キーボードの位置移動アニメーションを無効にしたので、これがないと
      // キーボードカバーしようと思うと、b で触ったあとに a で触った場合、 a の場所にキーボードを出そうとして
      // b にキーボード表示要求しているのに、キーボードの位置を変えて、a に移動なんてことことになってしまう
      if (!flgShow
        && this.inpTarget != inpTarget) {
        return;
      }

      // The target is replaced on hide as well, but only when the same field asked for it.
      this.inpTarget = inpTarget;

      if (flgShow) {
        Vector2 posLT = getPosLT();
        CommonUnity.setCompToFront(this);

        GetComponent<RectTransform>().setRTFLocalLTbyFLT(posLT);

      } else {
        CommonBlk.hideCompOutside(this, ENHideRTFDirection.left);
      }

      showStatus = flgShow;
    }

    /// <summary>
    /// 入力対象オブジェクトの状況により、キーボード部品を入力部品の上に被せる必要がある場合は調整する
    /// 画面右下を原点とした座標系（setRTFLocalLTbyFLT メソッドで採用している座標系）に変換したキーボードの位置を返す
    /// </summary>
    private Vector2 getPosLT() {
      var rtfRoot = CommonUnity.getRootRTF();

      var sizeRoot = rtfRoot.rect.size;
      var sizeKB = GetComponent<RectTransform>().rect.size;
      var rtfTarget = inpTarget.GetComponent<RectTransform>();


      Vector3[] arrayConerTarget = new Vector3[4];

      // The default spot puts the keypad in the bottom-right corner. For a 1920×1080 root and a
      // 600×400 keypad it is (1320, -680).
      var posKBLT = new Vector2(sizeRoot.x - sizeKB.x, -(sizeRoot.y - sizeKB.y));

      rtfTarget.GetWorldCorners(arrayConerTarget);
      // convWorldPosToMCPosFLBの呼び出しが必要な理由
      // GetWorldCornersで戻る左下座標は、setRTFLocalLTbyFLT で必要とする updateMCPosition 呼び出し前の WorldPosition なので、変換が必要


      Vector2 posTargetFLB = CommonBlk.convWorldPosToMCPosFLB(rtfTarget.position);
      // Corner 3 from GetWorldCorners is the target's bottom-right corner.
      Vector2 posTargetOwn = CommonBlk.convMCPosFLBToOwnPos(rtfRoot, CommonBlk.convWorldPosToMCPosFLB(arrayConerTarget[3]));
      Vector2 posTryFLT = CommonUnity.convLocalPosToFLT(rtfRoot, posTargetOwn);

      // The target's bottom-right corner lies right of and below the keypad's top-left, so they
      // overlap and the keypad moves to the top-left corner.
      if (posKBLT.x < posTryFLT.x
        && posKBLT.y > posTryFLT.y) { // 重なったので調整必要
        posKBLT = new Vector2(0, 0);
      }

      return posKBLT;
    }

    /// <summary>
    /// ボタンを触った時。すぐ後で処理される入力部品に触れた時には受けず、こちらを処理する。
    /// 短時間で直前にキーを入力していないかチェックすることで、連続したキー入力をしないように制御する。
    /// </summary>
    public void eventBtn_Click(string btnStr) {
      const float interval = 0.1f;

      float timeNow = Time.realtimeSinceStartup;

      // Calls within 0.1 s of the last accepted one are dropped, not queued.
      if (timeNow - timeLastClick < interval) {
        return;
      }

      timeLastClick = timeNow;

      inpTarget.event_KeyPress(btnStr);
    }

    /// <summary>
    /// この部品か、この部品の子孫かどうかをチェックする
    /// </summary>
    public bool checkExistGO(GameObject go) {
      if (go == null) {
        return false;
      }

      if (go == gameObject) {
        return true;
      }

      // GetComponentInParent also checks the object itself, so this covers any descendant of this
      // keypad.
      if (go.GetComponentInParent<InpNumQuavedexKeyboard>() == this) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// キーボードとプレイモードで、キーボードの表示状態を自動で合わせる
    /// 物理キーボードを使っている場合は仮想キーボードが表示されていないことが多いはずなので、
    /// キーボードから押された通達を疑似的に作成し、 単一のルートを通す処理にしている
    /// </summary>
    private void checkPhysicalKey() {
      if (!showStatus) {
        return;
      }

      // anyKeyDown skips both loops on frames without a new key press.
      if (!Input.anyKeyDown) {
        return;
      }

      foreach (var item in physicalKeys) {
        if (Input.GetKeyDown(item.keycode)) {
          eventBtn_Click(item.inpString);
          return;
        }
      }

      foreach (var item in physicalKeysWithControl) {
        if (Input.GetKeyDown(item.keycode)) {
          if (Input.GetKey(KeyCode.LeftControl)
            || Input.GetKey(KeyCode.RightControl)) {
            eventBtn_Click(item.inpString);
            return;
          }
        }
      }
    }
  }
}
