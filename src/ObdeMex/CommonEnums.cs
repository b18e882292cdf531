/*
 * Declares small enumerations in the ObdeMex namespace for dialog results, message button sets,
 * on/off/toggle switches, RectTransform pivot corners and screen orientation.
 */
namespace ObdeMex
{
    // ダイアログの結果
    public enum ENDialogResult
    {
        ok,
        cancel,
        yes,
        no,
    }

    // メッセージのボタン種類
    public enum ENMessageButton
    {
        OKOnly,
        YesNoCancel,
        OKCancel,
    }

    // ON/OFF/切替
    public enum ENOnOffToggle
    {
        on,
        off,
        toggle,
    }

    // RectTransformのピボット位置
    public enum ENRTFPivot
    {
        lt,
        rt,
        lb,
        rb,
        center,
    }

    // 画面の向き
    public enum ENScreenOrientation
    {
        landscape,
        portrait,
    }
}
