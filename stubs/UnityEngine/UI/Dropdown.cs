// Stand-in for the Unity engine (UnityEngine.UI.Dropdown): written from the callers in src/, not Unity's code.
// Options, value (a change refreshes the caption and fires onValueChanged) and the list a click opens:
// a copy of the template named "Dropdown List" under the dropdown with one copy of the template's item
// Toggle per option, and a full-screen "Blocker" under the root Canvas that closes the list when clicked.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			[SerializeField] Sprite m_Image;
			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
			public string text { get { return m_Text; } set { m_Text = value; } }
			public Sprite image { get { return m_Image; } set { m_Image = value; } }
		}

		[Serializable]
		public class OptionDataList
		{
			[SerializeField] List<OptionData> m_Options = new List<OptionData>();
			public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] RectTransform m_Template;
		[SerializeField] Text m_CaptionText;
		[SerializeField] Image m_CaptionImage;
		[SerializeField] Text m_ItemText;
		[SerializeField] Image m_ItemImage;
		[SerializeField] int m_Value;
		[SerializeField] OptionDataList m_Options = new OptionDataList();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		GameObject m_List;
		GameObject m_Blocker;

		public RectTransform template { get { return m_Template; } set { m_Template = value; } }
		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
		public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
		public Image itemImage { get { return m_ItemImage; } set { m_ItemImage = value; } }
		public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public int value { get { return m_Value; } set { Set(value, true); } }
		public void SetValueWithoutNotify(int input) { Set(input, false); }

		void Set(int input, bool sendCallback)
		{
			if (input == m_Value || options.Count == 0) return;
			m_Value = Mathf.Clamp(input, 0, options.Count - 1);
			RefreshShownValue();
			if (sendCallback) m_OnValueChanged.Invoke(m_Value);
		}

		public void RefreshShownValue()
		{
			OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
			if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
			if (m_CaptionImage != null)
			{
				m_CaptionImage.sprite = data != null ? data.image : null;
				m_CaptionImage.enabled = m_CaptionImage.sprite != null;
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string s in options) this.options.Add(new OptionData(s));
			RefreshShownValue();
		}
		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		protected override void Start() { base.Start(); RefreshShownValue(); }
		protected override void OnDisable() { Hide(); base.OnDisable(); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Unity's Dropdown opens on any pointer click, while this stub opens it only for the
			// left button.
			if (eventData.button == PointerEventData.InputButton.Left) Show();
		}

		/// <summary>The path of t below root ("" for root itself), null when t is not under root.</summary>
		static string PathBelow(Transform t, Transform root)
		{
			string path = null;
			for (Transform x = t; x != null; x = x.parent)
			{
				if (x == root) return path ?? "";
				path = path == null ? x.name : x.name + "/" + path;
			}
			return null;
		}

		static T FindBelow<T>(Transform root, string path) where T : Component
		{
			if (root == null || path == null) return null;
			Transform t = path.Length == 0 ? root : root.Find(path);
			return t != null ? t.GetComponent<T>() : null;
		}

		public void Show()
		{
			if (!IsActive() || !IsInteractable() || m_List != null || m_Template == null) return;
			Toggle itemToggle = m_Template.GetComponentInChildren<Toggle>(true);
			Canvas parentCanvas = GetComponentInParent<Canvas>();
			if (itemToggle == null || parentCanvas == null) return;
			Transform rootCanvas = parentCanvas.rootCanvas.transform;
			string itemPath = PathBelow(itemToggle.transform, m_Template);
			string textPath = m_ItemText != null ? PathBelow(m_ItemText.transform, itemToggle.transform) : null;
			string imagePath = m_ItemImage != null ? PathBelow(m_ItemImage.transform, itemToggle.transform) : null;

			// The list: a copy of the template, filled while still inactive.
			GameObject list = Object.Instantiate(m_Template.gameObject, m_Template.parent, false);
			list.name = "Dropdown List";
			Toggle item = FindBelow<Toggle>(list.transform, itemPath);
			RectTransform itemRT = (RectTransform)item.transform;
			RectTransform content = (RectTransform)itemRT.parent;
			float itemH = itemRT.rect.height, contentH = content.rect.height;
			for (int i = 0; i < options.Count; i++)
			{
				OptionData data = options[i];
				Toggle t = Object.Instantiate(item, content, false);
				t.name = "Item " + i + (data.text != null ? ": " + data.text : "");
				t.gameObject.SetActive(true);
				Text txt = FindBelow<Text>(t.transform, textPath);
				if (txt != null) txt.text = data.text ?? "";
				Image img = FindBelow<Image>(t.transform, imagePath);
				if (img != null) { img.sprite = data.image; img.enabled = data.image != null; }
				t.SetIsOnWithoutNotify(i == m_Value);
				int index = i;
				t.onValueChanged.AddListener(on => OnSelectItem(index));
				((RectTransform)t.transform).anchoredPosition = itemRT.anchoredPosition - new Vector2(0f, i * itemH);
			}
			item.gameObject.SetActive(false);
			float newH = options.Count * itemH + Mathf.Max(0f, contentH - itemH);
			content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newH);
			// A list longer than needed shrinks to its content.
			RectTransform listRT = (RectTransform)list.transform;
			float extra = listRT.rect.height - content.rect.height;
			if (extra > 0f) listRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, listRT.rect.height - extra);
			Canvas listCanvas = list.GetComponent<Canvas>() ?? list.AddComponent<Canvas>();
			listCanvas.overrideSorting = true;
			listCanvas.sortingOrder = 30000;
			if (list.GetComponent<GraphicRaycaster>() == null) list.AddComponent<GraphicRaycaster>();

			// The blocker: full screen under the root canvas, just below the list.
			GameObject blocker = new GameObject("Blocker", typeof(RectTransform));
			RectTransform brt = (RectTransform)blocker.transform;
			brt.SetParent(rootCanvas, false);
			brt.anchorMin = Vector2.zero; brt.anchorMax = Vector2.one;
			brt.offsetMin = Vector2.zero; brt.offsetMax = Vector2.zero;
			Canvas bc = blocker.AddComponent<Canvas>();
			bc.overrideSorting = true;
			bc.sortingOrder = listCanvas.sortingOrder - 1;
			blocker.AddComponent<GraphicRaycaster>();
			blocker.AddComponent<Image>().color = Color.clear;
			blocker.AddComponent<Button>().onClick.AddListener(Hide);

			m_List = list;
			m_Blocker = blocker;
			// The list appears fully at once, while Unity fades it in with a short alpha tween.
			list.SetActive(true);
		}

		public void Hide()
		{
			// Both objects are destroyed at once, while Unity fades the list out and destroys it
			// after a short delay.
			if (m_List != null) Object.Destroy(m_List);
			if (m_Blocker != null) Object.Destroy(m_Blocker);
			m_List = null;
			m_Blocker = null;
		}

		void OnSelectItem(int index)
		{
			value = index;
			Hide();
		}
	}
}
