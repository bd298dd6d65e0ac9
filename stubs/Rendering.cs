// Stand-in for the engine's rendering, particles, animation and application services (Camera, Texture2D,
// RenderTexture, Material, Renderer, Graphics, ParticleSystem, Animation, Screen, Application,
// QualitySettings). Nothing is drawn: a render clears the target to the background colour, and
// Texture2D writes a real PNG of its pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal Color32Buffer pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipChain arguments are ignored: pixels are kept as RGB without alpha, so
        /// GetPixel always gives alpha 1, while Unity keeps the chosen format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            pixels = new Color32Buffer(width, height);
            name = "Texture2D";
        }

        public override int width { get { return pixels.width; } set { } }
        public override int height { get { return pixels.height; } set { } }

        /// <summary>Copies the rectangle of the active render texture (the blank screen when none).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color32Buffer from = RenderTexture.active != null ? RenderTexture.active.pixels : Screen.Pixels();
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    pixels.Set(destX + x, destY + y, from.Get((int)source.x + x, (int)source.y + y));
                }
            }
        }

        /// <summary>
        /// Does nothing; Unity uploads pixel changes to the GPU, but here GetPixel and EncodeToPNG
        /// read the buffer directly.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// A point outside the texture gives black here, where Unity clamps or repeats it according
        /// to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels.Get(x, y); }
        public byte[] EncodeToPNG() { return Png.Encode(pixels.width, pixels.height, y => pixels.Row(y)); }
    }

    public class RenderTexture : Texture
    {
        internal Color32Buffer pixels;
        static RenderTexture _active;

        public RenderTexture(int width, int height, int depth) { pixels = new Color32Buffer(width, height); }

        public override int width { get { return pixels.width; } set { pixels = new Color32Buffer(value, pixels.height); } }
        public override int height { get { return pixels.height; } set { pixels = new Color32Buffer(pixels.width, value); } }
        public static RenderTexture active { get { return _active; } set { _active = value; } }
    }

    /// <summary>RGB pixels, row 0 at the bottom as in the engine.</summary>
    internal class Color32Buffer
    {
        internal readonly int width, height;
        readonly byte[] data;

        internal Color32Buffer(int width, int height)
        {
            this.width = Math.Max(width, 1);
            this.height = Math.Max(height, 1);
            data = new byte[this.width * this.height * 3];
        }

        internal void Fill(Color c) { for (int i = 0; i < width * height; i++) Put(i, c); }
        internal void CopyFrom(Color32Buffer o) { for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) Set(x, y, o.Get(x, y)); }

        void Put(int i, Color c)
        {
            data[i * 3] = (byte)(Mathf.Clamp01(c.r) * 255);
            data[i * 3 + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
            data[i * 3 + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
        }

        internal void Set(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Put(y * width + x, c); }

        internal Color Get(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return Color.black;
            int i = (y * width + x) * 3;
            return new Color(data[i] / 255f, data[i + 1] / 255f, data[i + 2] / 255f);
        }

        internal byte[] Row(int pngRow)
        {
            byte[] row = new byte[width * 3];
            Array.Copy(data, (height - 1 - pngRow) * width * 3, row, 0, row.Length);
            return row;
        }
    }

    /// <summary>A plain PNG writer: 8-bit RGB, no filtering, zlib data.</summary>
    internal static class Png
    {
        static readonly uint[] crcTable = MakeTable();

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        internal static byte[] Encode(int width, int height, Func<int, byte[]> row)
        {
            MemoryStream body = new MemoryStream();
            using (ZLibStream z = new ZLibStream(body, CompressionLevel.Fastest, true))
            {
                for (int y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    byte[] r = row(y);
                    z.Write(r, 0, r.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", body.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            BigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            uint c = 0xFFFFFFFFu;
            foreach (byte b in typeAndData) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            byte[] crc = new byte[4];
            BigEndian(crc, 0, c ^ 0xFFFFFFFFu);
            s.Write(crc, 0, 4);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        /// <summary>
        /// Copies only the name, main texture and colour; Unity copies the shader and every
        /// property.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }

        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        bool instanced;

        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }

        /// <summary>The first read makes this renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; instanced = true; }
        }

        public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new[] { value }; } }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveObjects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>Clears the target to the background colour, then sends OnRenderImage.</summary>
        public void Render()
        {
            Color32Buffer frame = targetTexture != null ? targetTexture.pixels : Screen.Pixels();
            RenderTexture source = new RenderTexture(frame.width, frame.height, 24);
            source.pixels.Fill(backgroundColor);
            bool handled = false;
            // Every script that has OnRenderImage gets the same source and target, whereas Unity
            // chains several image effects through intermediate textures.
            foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
            {
                if (m.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) == null) continue;
                handled = true;
                EngineHost.Send(m, "OnRenderImage", new object[] { source, targetTexture });
            }
            if (!handled) frame.CopyFrom(source.pixels);
        }

        /// <summary>A plain perspective projection looking down the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float depth = Math.Max(local.z, 0.01f);
            // A fixed 60° vertical view is used: with Screen.height 360, f = 180 / tan 30° ≈
            // 311.8, so a point one unit right at depth 1 lands about 312 px right of centre.
            // Unity uses the camera's fieldOfView and honours orthographic, which is ignored here.
            float f = Screen.height / 2f / (float)Math.Tan(30 * Math.PI / 180);
            return new Vector3(Screen.width / 2f + local.x / depth * f, Screen.height / 2f + local.y / depth * f, local.z);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// The material is ignored and the pixels are copied straight across; Unity draws the
        /// source through the material's shader.
        /// </summary>
        public static void Blit(Texture source, Texture dest, Material mat)
        {
            Color32Buffer from = source is RenderTexture rs ? rs.pixels : ((Texture2D)source).pixels;
            Color32Buffer to = dest == null ? Screen.Pixels() : dest is RenderTexture rd ? rd.pixels : ((Texture2D)dest).pixels;
            to.CopyFrom(from);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields; Unity reports the window size through read-only properties.
        /// </summary>
        public static int width = 640;
        public static int height = 360;
        static Color32Buffer screen;

        internal static Color32Buffer Pixels()
        {
            if (screen == null || screen.width != width || screen.height != height) screen = new Color32Buffer(width, height);
            return screen;
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = "save";
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0";
        public static bool offline;
        public static List<string> openedUrls = new List<string>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static NetworkReachability internetReachability
        {
            get { return offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        internal static void Logged(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        public static void Quit() { EngineHost.QuitRequested = true; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }

        /// <summary>Writes a PNG of the screen, superSize times its size, relative to the working folder.</summary>
        public static void CaptureScreenshot(string path, int superSize = 1)
        {
            // The file is written at once, and superSize repeats each pixel s times (2 gives 1280
            // × 720 from 640 × 360); Unity captures at the end of the frame and renders at the
            // larger size.
            int s = Math.Max(superSize, 1);
            Color32Buffer screen = Screen.Pixels();
            byte[] png = Png.Encode(screen.width * s, screen.height * s, y =>
            {
                byte[] src = screen.Row(y / s);
                byte[] row = new byte[src.Length * s];
                for (int x = 0; x < screen.width * s; x++) Array.Copy(src, x / s * 3, row, x * 3, 3);
                return row;
            });
            File.WriteAllBytes(path, png);
        }
    }

    public static class QualitySettings
    {
        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 3;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel() { SetQualityLevel(level + 1); }
    }

    public class ParticleSystem : Component
    {
        internal bool emitting = true;
        public int particleCount;

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        /// <summary>
        /// Only adds to the count, which never falls; Unity's particleCount counts the particles
        /// that are still alive.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
        public void Play() { emitting = true; }
        public void Stop() { emitting = false; }
    }

    /// <summary>An animation event: at time seconds into the clip, functionName is sent to the object.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class Animation : Behaviour
    {
        public float length = 1f;
        public AnimationEvent[] events = new AnimationEvent[0];
        float startedAt = -1f;

        public bool isPlaying { get { return startedAt >= 0 && Time.time - startedAt < length; } }

        public bool Play()
        {
            startedAt = Time.time;
            foreach (AnimationEvent e in events)
            {
                EngineHost.Later(e.time, () =>
                {
                    if (!gameObject.Live) return;
                    foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) EngineHost.Send(m, e.functionName, e.intParameter);
                });
            }
            return true;
        }

        /// <summary>
        /// Only clears the start time, so events already scheduled by Play still fire; in Unity a
        /// stopped clip sends no further events.
        /// </summary>
        public void Stop() { startedAt = -1f; }
    }
}
