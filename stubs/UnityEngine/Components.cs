// Stand-in for the Unity engine (Canvas, CanvasGroup, Camera, audio, and asset types): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
// No renderer and no audio output: components keep their state so the result of a job can be read.
using System;

namespace UnityEngine
{
    /// <summary>A root object with a Canvas fills the screen (rect = Screen size / scaleFactor, localScale = scaleFactor).</summary>
    public sealed partial class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Canvas rootCanvas { get { Canvas r = this; foreach (Canvas c in GetComponentsInParent<Canvas>(true)) r = c; return r; } }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed partial class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public sealed partial class AudioListener : Behaviour
    {
    }

    /// <summary>Keeps playback state in virtual time: isPlaying turns false once clip.length / |pitch| has passed (unless loop).</summary>
    public sealed partial class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        double m_Start;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        double Elapsed => Time.timeAsDouble - m_Start;
        double Duration => pitch == 0 ? double.PositiveInfinity : m_Clip.length / Math.Abs(pitch);
        public bool isPlaying => m_Playing && !Object.IsNull(m_Clip) && (loop || Elapsed < Duration);
        /// <summary>Playback position in seconds of the clip.</summary>
        public float time
        {
            get
            {
                if (!m_Playing || Object.IsNull(m_Clip) || m_Clip.length <= 0) return 0f;
                double pos = Elapsed * Math.Abs(pitch);
                return (float)(loop ? pos % m_Clip.length : Math.Min(pos, m_Clip.length));
            }
            set { m_Start = Time.timeAsDouble - value / (pitch == 0 ? 1 : Math.Abs(pitch)); }
        }
        public void Play() { m_Playing = true; m_Start = Time.timeAsDouble; }
        public void Stop() { m_Playing = false; }
    }

    public partial class AudioClip : Object
    {
        /// <summary>Seconds; settable in the stand-in (placeholders are 1 s long).</summary>
        public float length { get; set; } = 1f;
    }

    public partial class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>No screen to read from: the texture stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>No pixels exist; the only caller (a debug capture) writes the bytes to a file, so nothing is encoded.</summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public partial class Sprite : Object
    {
    }

    public partial class Font : Object
    {
    }

    public partial class TextAsset : Object
    {
        string m_Text = "";
        public TextAsset() { }
        internal TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }
}
