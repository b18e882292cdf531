using UnityEngine;
using UnityEngine.UI;

namespace ProgrammingBlock {
/// <summary>
/// On open, scrolls the dropdown list so that the selected item is in view.
/// </summary>
public class DropdownScrollTemplate : MonoBehaviour
{

    // タグ指定によるインスペクタからの直接参照を取り止め、Awake()で取得するように変更。
    ScrollRect sr;


    public void Awake ()
    {
        sr = gameObject.GetComponent<ScrollRect>();
    }


	public void Start()
	{
		Dropdown dropdown = GetComponentInParent<Dropdown>();
		if(dropdown != null)
		{
			var viewport = transform.Find("Viewport").GetComponent<RectTransform>();
			var content  = transform.Find("Viewport/Content").GetComponent<RectTransform>();
			var item     = transform.Find("Viewport/Content/Item").GetComponent<RectTransform>();

			// The item height times the selected index, divided by the overflow height, gives how
			// far to scroll. A list that fits the viewport (diff zero or negative) stays at the top.
			var diff = content.rect.height - viewport.rect.height;
			var offset = diff > 0 ? item.rect.height * dropdown.value / diff : 0f;
			sr.verticalNormalizedPosition = 1 - Mathf.Clamp(offset, 0f, 1f);
		}
	}

}
}
