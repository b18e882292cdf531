using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ProgrammingBlock;

namespace ObdeMex
{
    /// <summary>
    /// Unity-side helpers: hierarchy lookup, RectTransform geometry, event triggers, mesh drawing,
    /// platform checks and the clipboard.
    /// Frames used in the names: LT is an element's left-top corner. FLT ("from left-top") measures
    /// a point from the parent's left-top corner with x to the right and y up, so everything below
    /// the parent's top edge has a negative y.
    /// </summary>
    public static class CommonUnity
    {
        // ---------------------------------------------
        //		階層の検索・生成
        // ---------------------------------------------
        /// <summary>
        /// Name of the root canvas object; dialogs created without a parent go under it.
        /// </summary>
        private const string CRootCanvasName = "CanvMain";

        /// <summary>
        /// The descendant of parent named name, inactive ones included, or null. The shallowest
        /// match wins, so a ScrollRect's own "Content" is found before one inside a Dropdown template.
        /// </summary>
        public static GameObject getGODecendant(GameObject parent, string name)
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(parent.transform);
            while (queue.Count > 0)
            {
                Transform tf = queue.Dequeue();
                for (int i = 0; i < tf.childCount; i++)
                {
                    Transform child = tf.GetChild(i);
                    if (child.name == name)
                        return child.gameObject;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Component T of the descendant named name (see getGODecendant); null when either is missing.
        /// </summary>
        public static T getCompDecendant<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = getGODecendant(parent, name);
            if (go == null)
                return null;
            return go.GetComponent<T>();
        }

        /// <summary>
        /// The direct children of parent named name, in sibling order.
        /// </summary>
        public static List<GameObject> getListGOChild(GameObject parent, string name)
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                Transform child = parent.transform.GetChild(i);
                if (child.name == name)
                    list.Add(child.gameObject);
            }
            return list;
        }

        /// <summary>
        /// RectTransform of the root canvas (CanvMain).
        /// </summary>
        public static RectTransform getRootRTF()
        {
            return GameObject.Find(CRootCanvasName).GetComponent<RectTransform>();
        }

        /// <summary>
        /// Instantiates the prefab Resources/prefabName under parent (the root canvas when parent is
        /// null, so a dialog is visible) and names it newName, or the prefab's own name when newName
        /// is null. Returns null when the prefab does not exist.
        /// </summary>
        public static GameObject createPrefab(string prefabName, Transform parent, string newName)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Can't find prefab:" + prefabName);
                return null;
            }
            if (parent == null)
                parent = getRootRTF();

            GameObject go = Object.Instantiate(prefab, parent);
            go.name = (newName != null) ? newName : prefab.name;
            return go;
        }

        // ---------------------------------------------
        //		表示・有効・前後
        // ---------------------------------------------
        public static void setCompActive(Component comp, bool active)
        {
            comp.gameObject.SetActive(active);
        }

        /// <summary>
        /// The object's own active flag (activeSelf), the one setCompActive sets.
        /// </summary>
        public static bool getCompActive(Component comp)
        {
            return comp.gameObject.activeSelf;
        }

        /// <summary>
        /// A null object is skipped: the simulator objects ToioMain switches are absent on WebGL.
        /// </summary>
        public static void setGOActive(GameObject go, bool active)
        {
            if (go != null)
                go.SetActive(active);
        }

        /// <summary>
        /// A disabled control stays visible but does not react (Selectable.interactable).
        /// </summary>
        public static void setCompEnable(Selectable comp, bool enable)
        {
            comp.interactable = enable;
        }

        /// <summary>
        /// Enables or disables every control under panel, inactive ones included.
        /// </summary>
        public static void setPanelChildrenEnable(Component panel, bool enable)
        {
            foreach (Selectable sel in panel.GetComponentsInChildren<Selectable>(true))
            {
                sel.interactable = enable;
            }
        }

        /// <summary>
        /// Last among its siblings, so it is drawn over them.
        /// </summary>
        public static void setCompToFront(Component comp)
        {
            comp.transform.SetAsLastSibling();
        }

        /// <summary>
        /// First among its siblings, so the others are drawn over it.
        /// </summary>
        public static void setCompToBack(Component comp)
        {
            comp.transform.SetAsFirstSibling();
        }

        // ---------------------------------------------
        //		Transform・RectTransform
        // ---------------------------------------------
        public static void setTFLocalPosX(this Transform tf, float x)
        {
            Vector3 pos = tf.localPosition;
            pos.x = x;
            tf.localPosition = pos;
        }

        public static void setTFLocalPosY(this Transform tf, float y)
        {
            Vector3 pos = tf.localPosition;
            pos.y = y;
            tf.localPosition = pos;
        }

        public static void setRTFWidth(this RectTransform rtf, float width)
        {
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        public static void setRTFHeight(RectTransform rtf, float height)
        {
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }

        public static float getRTFWidth(RectTransform rtf)
        {
            return rtf.rect.width;
        }

        public static float getRTFHeight(this RectTransform rtf)
        {
            return rtf.rect.height;
        }

        public static Vector2 getRTFSize(RectTransform rtf)
        {
            return rtf.rect.size;
        }

        public static void setRTFSize(this RectTransform rtf, Vector2 size)
        {
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        /// <summary>
        /// Shows the element at size by its scale; its own rect (the layout size) is kept.
        /// </summary>
        public static void setRTFSizeByScale(RectTransform rtf, Vector2 size)
        {
            Vector2 own = rtf.rect.size;
            rtf.localScale = new Vector3(size.x / own.x, size.y / own.y, 1f);
        }

        /// <summary>
        /// Like setRTFSizeByScale with one scale for both axes, the largest that fits into size.
        /// </summary>
        public static void setRTFSizeByScaleWithAspect(RectTransform rtf, Vector2 size)
        {
            Vector2 own = rtf.rect.size;
            float scale = Mathf.Min(size.x / own.x, size.y / own.y);
            rtf.localScale = new Vector3(scale, scale, 1f);
        }

        /// <summary>
        /// Sets only the given offsets, as raw values: left and bottom are offsetMin, right and top
        /// offsetMax (an inset from the top or right is negative).
        /// </summary>
        public static void setRTFOffsets(this RectTransform rtf, float? left = null, float? top = null, float? right = null, float? bottom = null)
        {
            Vector2 min = rtf.offsetMin;
            Vector2 max = rtf.offsetMax;
            setSides(ref min, ref max, left, top, right, bottom);
            rtf.offsetMin = min;
            rtf.offsetMax = max;
        }

        /// <summary>
        /// Sets only the given anchors: left and bottom are anchorMin, right and top anchorMax.
        /// (0, 1, 1, 0) stretches over the whole parent, (0, 1, 0, 1) pins to its left-top corner.
        /// </summary>
        public static void setRTFAnchors(this RectTransform rtf, float? left = null, float? top = null, float? right = null, float? bottom = null)
        {
            Vector2 min = rtf.anchorMin;
            Vector2 max = rtf.anchorMax;
            setSides(ref min, ref max, left, top, right, bottom);
            rtf.anchorMin = min;
            rtf.anchorMax = max;
        }

        /// <summary>
        /// Left and bottom go into min, right and top into max; a side left null keeps its value.
        /// </summary>
        private static void setSides(ref Vector2 min, ref Vector2 max, float? left, float? top, float? right, float? bottom)
        {
            if (left.HasValue) min.x = left.Value;
            if (bottom.HasValue) min.y = bottom.Value;
            if (right.HasValue) max.x = right.Value;
            if (top.HasValue) max.y = top.Value;
        }

        /// <summary>
        /// The parent's left-top corner in the parent's local space; (0,0) without a RectTransform parent.
        /// </summary>
        private static Vector2 getParentLocalLT(RectTransform rtf)
        {
            RectTransform parent = rtf.parent as RectTransform;
            if (parent == null)
                return Vector2.zero;
            Rect rect = parent.rect;
            return new Vector2(rect.xMin, rect.yMax);
        }

        /// <summary>
        /// The element's left-top corner relative to its pivot, in the parent's units (scale applied).
        /// </summary>
        private static Vector2 getOwnLTFromPivot(RectTransform rtf)
        {
            Rect rect = rtf.rect;
            Vector3 scale = rtf.localScale;
            return new Vector2(rect.xMin * scale.x, rect.yMax * scale.y);
        }

        /// <summary>
        /// The element's left-top corner in the parent's FLT frame; independent of anchors and
        /// pivot. Example: a 100x40 element at the parent's top-left corner gives (0,0), one 50 below
        /// it (0,-50).
        /// </summary>
        public static Vector2 getRTFLocalLTbyFLT(RectTransform rtf)
        {
            Vector3 pos = rtf.localPosition;
            return new Vector2(pos.x, pos.y) + getOwnLTFromPivot(rtf) - getParentLocalLT(rtf);
        }

        /// <summary>
        /// Same as getRTFLocalLTbyFLT, so that its result can be changed and handed to
        /// setRTFLocalLTbyFLT.
        /// </summary>
        public static Vector2 getRTFLocalLT(this RectTransform rtf)
        {
            return getRTFLocalLTbyFLT(rtf);
        }

        /// <summary>
        /// Moves the element so that its left-top corner is at posLT in the parent's FLT frame; the
        /// inverse of getRTFLocalLTbyFLT.
        /// </summary>
        public static void setRTFLocalLTbyFLT(this RectTransform rtf, Vector2 posLT)
        {
            Vector2 pos = getParentLocalLT(rtf) + posLT - getOwnLTFromPivot(rtf);
            rtf.localPosition = new Vector3(pos.x, pos.y, rtf.localPosition.z);
        }

        /// <summary>
        /// Puts the pivot on the named corner (or the centre) and that point at pos, local to the parent.
        /// </summary>
        public static void setRTFLocalPosByPivot(RectTransform rtf, ENRTFPivot pivot, Vector2 pos)
        {
            switch (pivot)
            {
                case ENRTFPivot.lt: rtf.pivot = new Vector2(0f, 1f); break;
                case ENRTFPivot.rt: rtf.pivot = new Vector2(1f, 1f); break;
                case ENRTFPivot.lb: rtf.pivot = new Vector2(0f, 0f); break;
                case ENRTFPivot.rb: rtf.pivot = new Vector2(1f, 0f); break;
                case ENRTFPivot.center: rtf.pivot = new Vector2(0.5f, 0.5f); break;
            }
            rtf.localPosition = new Vector3(pos.x, pos.y, rtf.localPosition.z);
        }

        /// <summary>
        /// The element's rect in world (screen) coordinates, from its corners.
        /// </summary>
        public static Rect getRTFWorldRect(RectTransform rtf)
        {
            Vector3[] corners = new Vector3[4];
            rtf.GetWorldCorners(corners);
            return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        }

        /// <summary>
        /// A point local to rtf (relative to its pivot) in rtf's own FLT frame (from its left-top corner).
        /// </summary>
        public static Vector2 convLocalPosToFLT(RectTransform rtf, Vector2 localPos)
        {
            Rect rect = rtf.rect;
            return new Vector2(localPos.x - rect.xMin, localPos.y - rect.yMax);
        }

        /// <summary>
        /// Moves inner the least distance that puts it inside outer. When inner is larger, its left
        /// and top edges are kept inside.
        /// </summary>
        public static void setRtfInRtf(RectTransform outer, RectTransform inner)
        {
            Rect rectOuter = getRTFWorldRect(outer);
            Rect rectInner = getRTFWorldRect(inner);
            Vector3 shift = Vector3.zero;
            if (rectInner.xMax > rectOuter.xMax) shift.x = rectOuter.xMax - rectInner.xMax;
            if (rectInner.xMin + shift.x < rectOuter.xMin) shift.x = rectOuter.xMin - rectInner.xMin;
            if (rectInner.yMin < rectOuter.yMin) shift.y = rectOuter.yMin - rectInner.yMin;
            if (rectInner.yMax + shift.y > rectOuter.yMax) shift.y = rectOuter.yMax - rectInner.yMax;
            inner.position = inner.position + shift;
        }

        /// <summary>
        /// Both axes take the smaller factor, so a scaled element keeps its aspect ratio and still fits.
        /// </summary>
        public static Vector2 adjustScaleAspectRatio(Vector2 scale)
        {
            float min = Mathf.Min(scale.x, scale.y);
            return new Vector2(min, min);
        }

        /// <summary>
        /// Font size of a Text relative to its rect height; a line (1.2 times the font size) then fits.
        /// </summary>
        private const float CTextFontHeightRatio = 0.8f;

        /// <summary>
        /// Sets the font size of every Text under parent (inactive ones included) from its rect height.
        /// </summary>
        public static void setAllTextFontHeight(GameObject parent)
        {
            foreach (Text text in parent.GetComponentsInChildren<Text>(true))
            {
                float height = text.GetComponent<RectTransform>().rect.height;
                text.fontSize = Mathf.Max(1, (int)(height * CTextFontHeightRatio));
            }
        }

        // ---------------------------------------------
        //		イベント・スクロール・ボタン
        // ---------------------------------------------
        /// <summary>
        /// Adds callback for type to the object's EventTrigger (added when missing).
        /// flgReplace true: entries of that type are removed first, so a repeated call does not
        /// double the callback. false: the callback joins the entries already there.
        /// </summary>
        public static void addEventTrigger(GameObject go, EventTriggerType type, UnityAction<BaseEventData> callback, bool flgReplace = true)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
                trigger = go.AddComponent<EventTrigger>();
            if (flgReplace)
                trigger.triggers.RemoveAll(e => e.eventID == type);

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(callback);
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Removes the entries of type from the object's EventTrigger, if it has one.
        /// </summary>
        public static void removeEventTrigger(GameObject go, EventTriggerType type)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null)
                trigger.triggers.RemoveAll(e => e.eventID == type);
        }

        /// <summary>
        /// Called every frame: while the pointer is over scr, the mouse wheel scrolls it by
        /// scrollSensitivity units a notch (vertically, or horizontally when it cannot scroll
        /// vertically), within the content.
        /// </summary>
        public static void scrollByMouseWheel(ScrollRect scr)
        {
            float delta = Input.mouseScrollDelta.y;
            if (delta == 0f)
                return;
            if (!RectTransformUtility.RectangleContainsScreenPoint(scr.GetComponent<RectTransform>(), Input.mousePosition))
                return;

            RectTransform viewport = (scr.viewport != null) ? scr.viewport : scr.GetComponent<RectTransform>();
            if (scr.vertical)
            {
                float range = scr.content.rect.height - viewport.rect.height;
                if (range > 0f)
                    scr.verticalNormalizedPosition = Mathf.Clamp01(scr.verticalNormalizedPosition + delta * scr.scrollSensitivity / range);
            }
            else if (scr.horizontal)
            {
                float range = scr.content.rect.width - viewport.rect.width;
                if (range > 0f)
                    scr.horizontalNormalizedPosition = Mathf.Clamp01(scr.horizontalNormalizedPosition - delta * scr.scrollSensitivity / range);
            }
        }

        /// <summary>
        /// Moves scr's content the least distance that shows comp inside the viewport; when comp is
        /// larger, its left and top edges are shown.
        /// </summary>
        public static void scrollToComp(ScrollRect scr, Component comp)
        {
            RectTransform viewport = (scr.viewport != null) ? scr.viewport : scr.GetComponent<RectTransform>();
            Rect rectView = getRTFWorldRect(viewport);
            Rect rectComp = getRTFWorldRect(comp.GetComponent<RectTransform>());
            Vector3 shift = Vector3.zero;
            if (rectComp.xMax > rectView.xMax) shift.x = rectView.xMax - rectComp.xMax;
            if (rectComp.xMin + shift.x < rectView.xMin) shift.x = rectView.xMin - rectComp.xMin;
            if (rectComp.yMin < rectView.yMin) shift.y = rectView.yMin - rectComp.yMin;
            if (rectComp.yMax + shift.y > rectView.yMax) shift.y = rectView.yMax - rectComp.yMax;
            scr.content.position = scr.content.position + shift;
        }

        public static GameObject getScrollContent(this ScrollRect scr)
        {
            return scr.content.gameObject;
        }

        public static GameObject getScrollViewport(ScrollRect scr)
        {
            return scr.viewport.gameObject;
        }

        /// <summary>
        /// The caption Text of a button (the first Text under it).
        /// </summary>
        public static Text getButtonText(Button btn)
        {
            return btn.GetComponentInChildren<Text>(true);
        }

        public static void setButtonImage(Button btn, Sprite sprite)
        {
            btn.GetComponent<Image>().sprite = sprite;
        }

        // ---------------------------------------------
        //		メッシュ描画（VertexHelper）
        // ---------------------------------------------
        /// <summary>
        /// Adds the quad p0-p1-p2-p3 (listed round its edge) in one colour.
        /// </summary>
        private static void addQuad(VertexHelper vh, Color color, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            Vector2[] points = { p0, p1, p2, p3 };
            UIVertex[] verts = new UIVertex[4];
            for (int i = 0; i < 4; i++)
            {
                verts[i] = UIVertex.simpleVert;
                verts[i].position = new Vector3(points[i].x, points[i].y, 0f);
                verts[i].color = color;
            }
            vh.AddUIVertexQuad(verts);
        }

        /// <summary>
        /// A line from start to end, width thick (width/2 to each side); a zero-length line draws nothing.
        /// </summary>
        public static void drawCommonLine(VertexHelper vh, Vector2 start, Vector2 end, float width, Color color)
        {
            Vector2 dir = end - start;
            float len = dir.magnitude;
            if (len == 0f)
                return;
            Vector2 side = new Vector2(-dir.y, dir.x) * (width / 2f / len);
            addQuad(vh, color, start + side, start - side, end - side, end + side);
        }

        /// <summary>
        /// A vertical or horizontal line as an axis-aligned rectangle, extended by width/2 on every
        /// side so that the lines of a frame meet at the corners.
        /// </summary>
        public static void drawVHLine(VertexHelper vh, STLine line)
        {
            float half = line.width / 2f;
            float xMin = Mathf.Min(line.pos1.x, line.pos2.x) - half;
            float xMax = Mathf.Max(line.pos1.x, line.pos2.x) + half;
            float yMin = Mathf.Min(line.pos1.y, line.pos2.y) - half;
            float yMax = Mathf.Max(line.pos1.y, line.pos2.y) + half;
            addQuad(vh, line.color, new Vector2(xMin, yMin), new Vector2(xMin, yMax), new Vector2(xMax, yMax), new Vector2(xMax, yMin));
        }

        /// <summary>
        /// Fills the quad of the four points, listed round its edge.
        /// </summary>
        public static void drawVHQuad(VertexHelper vh, Vector2[] points, Color color)
        {
            addQuad(vh, color, points[0], points[1], points[2], points[3]);
        }

        // ---------------------------------------------
        //		プラットフォーム・端末
        // ---------------------------------------------
        public static bool isPlatformWebGL()
        {
            return Application.platform == RuntimePlatform.WebGLPlayer;
        }

        public static bool isPlatformAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public static bool isPlatformIPhone()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        public static bool isPlatformMacOS()
        {
            return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
        }

        public static bool isPlatformTabletOrPhone()
        {
            return isPlatformAndroid() || isPlatformIPhone();
        }

        /// <summary>
        /// Shows or hides the Android status bar; there is none on other platforms.
        /// </summary>
        public static void showAndroidStatusBar(bool show)
        {
#if UNITY_ANDROID
            Screen.fullScreen = !show;
#endif
        }

        /// <summary>
        /// Height in screen pixels of the band above the safe area, where the Android status bar is.
        /// </summary>
        public static float getAndroidStatusBarHeight()
        {
            Rect safe = Screen.safeArea;
            return Screen.height - (safe.y + safe.height);
        }

        /// <summary>
        /// Height in screen pixels of the on-screen keyboard; 0 when hidden or on a desktop.
        /// </summary>
        public static float getTouchScreenKeyboardHeight()
        {
#if UNITY_ANDROID || UNITY_IOS
            if (TouchScreenKeyboard.visible)
                return TouchScreenKeyboard.area.height;
#endif
            return 0f;
        }

        /// <summary>
        /// A short vibration on a phone or tablet; nothing elsewhere.
        /// </summary>
        public static void doVibrate()
        {
#if UNITY_ANDROID || UNITY_IOS
            Handheld.Vibrate();
#endif
        }

        // ---------------------------------------------
        //		クリップボード・パス
        // ---------------------------------------------
        public static void setClipboard(string str)
        {
            GUIUtility.systemCopyBuffer = str;
        }

        public static string getClipboard()
        {
            return GUIUtility.systemCopyBuffer;
        }

        /// <summary>
        /// Folder of the program files and exported images, created when missing.
        /// </summary>
        public static string getDefaultDataPath()
        {
            string path = Application.persistentDataPath + "/" + Settings.CDefaultFolderName;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Extension forms (comp.setCompActive(false)) of the CommonUnity members that are also called
    /// unqualified through "using static ObdeMex.CommonUnity", which imports no extension method as
    /// a plain one.
    /// </summary>
    public static class CommonUnityExt
    {
        public static T getCompDecendant<T>(this GameObject parent, string name) where T : Component
        {
            return CommonUnity.getCompDecendant<T>(parent, name);
        }

        public static void setCompActive(this Component comp, bool active)
        {
            CommonUnity.setCompActive(comp, active);
        }

        public static bool getCompActive(this Component comp)
        {
            return CommonUnity.getCompActive(comp);
        }

        public static void setCompEnable(this Selectable comp, bool enable)
        {
            CommonUnity.setCompEnable(comp, enable);
        }

        public static void setCompToFront(this Component comp)
        {
            CommonUnity.setCompToFront(comp);
        }
    }
}
