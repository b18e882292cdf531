// Stand-in for the Unity engine (text and mesh data types used by UI): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperRight = 2, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight = 8 }

    public partial struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1),
            color = new Color32(255, 255, 255, 255)
        };
    }

    public partial struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    /// <summary>Layout result of a Text; UI's Text fills it (the setters are stand-in only).</summary>
    public partial class TextGenerator
    {
        public IList<UICharInfo> characters { get; set; } = new List<UICharInfo>();
        public Rect rectExtents { get; set; }
    }
}

namespace UnityEngine.Android
{
    public partial struct Permission
    {
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        // Nothing is granted at the start; a request is granted, as when the user presses Allow.
        static readonly HashSet<string> granted = new HashSet<string>();
        public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);
        public static void RequestUserPermission(string permission) { granted.Add(permission); }
    }
}

// Imported by src/ but nothing in them is used: each only has to exist.
namespace UnityEngine.Audio { internal static partial class NamespacePlaceholder { } }
namespace UnityEngine.SceneManagement { internal static partial class NamespacePlaceholder { } }
namespace TMPro { internal static partial class NamespacePlaceholder { } }
