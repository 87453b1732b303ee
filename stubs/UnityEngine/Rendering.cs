// Stands in for UnityEngine's rendering types: Camera (with its real projection math), Renderer,
// MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh, Material, MaterialPropertyBlock, Shader, Texture,
// Texture2D. They hold the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        // the first enabled camera tagged MainCamera
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>
        /// This is read-only and always the screen width divided by the screen height. Unity's
        /// Camera.aspect can also be set, and by default it follows the camera's own pixel rect.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        internal MaterialPropertyBlock propertyBlock;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
            }
        }

        // visible to the (headless) camera while enabled on an active object
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        /// <summary>
        /// This stores the block object itself, so later changes to that block also show on this
        /// renderer. Unity copies the values when SetPropertyBlock is called, so later changes need
        /// another call.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Unity hands out a copy of the shared mesh the first time, owned by this filter
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && !sharedMesh.ownedBy(this))
                {
                    sharedMesh = (Mesh)sharedMesh.CopyAsset();
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public sealed class Mesh : Object
    {
        internal MeshFilter owner;
        Vector3[] vertexArray = new Vector3[0];

        /// <summary>
        /// These are plain fields here, so reading one gives back the stored array and edits to it
        /// change the mesh. Unity's uv, uv2, colors32 and normals return copies when read and take
        /// copies when set.
        /// </summary>
        public Vector2[] uv;
        public Vector2[] uv2;
        public Color32[] colors32;
        public Vector3[] normals;
        public int subMeshCount = 1;
        int[] triangleArray = new int[0];

        internal bool ownedBy(MeshFilter f) { return owner == f; }

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            // This setter does not check indices against the vertex count. Unity rejects such
            // triangles with an error. Here they are stored, and RecalculateNormals then throws on
            // the out-of-range index.
            set { triangleArray = value != null ? (int[])value.Clone() : new int[0]; }
        }

        public int vertexCount { get { return vertexArray.Length; } }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new Shader with the given name, even for a name no shader has.
        /// Unity returns null when it cannot find the shader.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        internal override Object CopyAsset()
        {
            Material copy = (Material)base.CopyAsset();
            copy.colors = new Dictionary<string, Color>(colors);
            return copy;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, float[]> floatArrays = new Dictionary<string, float[]>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetFloatArray(string name, float[] values) { floatArrays[name] = (float[])values.Clone(); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        // an uncompressed PNG of the pixels (all blank until something sets them)
        public byte[] EncodeToPNG()
        {
            System.IO.MemoryStream raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            System.IO.MemoryStream z = new System.IO.MemoryStream();
            using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
                raw.WriteTo(zs);
            System.IO.MemoryStream png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            byte[] c = new byte[4];
            WriteInt(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }
    }
}
