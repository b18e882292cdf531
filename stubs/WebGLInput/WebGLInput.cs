// Stand-in for the WebGLInput plug-in (WebGLSupport.WebGLInput, browser text input for WebGL builds, not
// available here): written from its one caller (CommonBlk.checkWebGLInput), not the maker's code.
// A plain component with no behaviour: the caller only finds and destroys it.
namespace WebGLSupport
{
    public class WebGLInput : UnityEngine.MonoBehaviour
    {
    }
}
