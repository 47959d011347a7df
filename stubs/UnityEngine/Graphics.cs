// Stand-in for the game engine (Unity): renderers, text, sprites, textures, animation and sound
// as data holders. Nothing is drawn or played; textures hold real pixels and read/write PNG.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    /// <summary>Records the triggers it is given, in order, and plays the clips the scene declares:
    /// nothing moves, but what a clip does at its times is done, its length stretched by 1 / speed.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public List<string> triggers = new List<string>();
        public List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip playing;
        float clipTime;
        int next;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Play(clips.Find(c => c.trigger == name));
        }

        void OnEnable() => Play(clips.Find(c => c.trigger == null));

        void Play(AnimationClip clip)
        {
            if (clip == null) return;
            playing = clip;
            clipTime = 0f;
            next = 0;
        }

        void Update()
        {
            if (playing == null) return;
            AnimationClip clip = playing;
            clipTime += Time.deltaTime * speed;
            while (playing == clip && next < clip.events.Count && clip.events[next].time <= clipTime) clip.events[next++].Fire(gameObject);
            if (playing == clip && clipTime >= clip.length) playing = null;
        }
    }

    /// <summary>A clip: started by its trigger, or when its object becomes active if it has none.</summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
        public string trigger;
        /// <summary>In order of time.</summary>
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    /// <summary>What a clip does at its time: calls a method on the Animator's object (an animation
    /// event), or sets a field of a component (a curve).</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public Component target;
        public string field;
        public object value;

        internal void Fire(GameObject go)
        {
            if (functionName != null) go.SendMessage(functionName);
            else target.GetType().GetField(field).SetValue(target, value);
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying turns true once and never turns false again, since nothing here tracks the
        /// clip's length. Unity clears it when the clip ends or is stopped.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
    }

    /// <summary>RGBA pixels, row 0 at the bottom as in the engine.</summary>
    public class Texture2D : Object
    {
        Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public void Apply() { }

        /// <summary>Reads a PNG or JPG; false and unchanged when the data is not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            // StbImageSharp also decodes formats such as BMP, GIF and TGA. Unity's LoadImage takes
            // only PNG and JPG, so this stub accepts data that Unity would reject.
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // On bad data Unity's LoadImage returns false and turns the texture into a small
            // placeholder image. This stub leaves the old pixels and size in place.
            if (img == null) return false;
            width = img.Width; height = img.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    raw[i] = c.r; raw[i + 1] = c.g; raw[i + 2] = c.b; raw[i + 3] = c.a;
                }
            using MemoryStream ms = new MemoryStream();
            new ImageWriter().WritePng(raw, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
    }
}
