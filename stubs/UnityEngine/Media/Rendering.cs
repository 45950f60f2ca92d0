// Stand-in for the Unity engine: shaders, materials, meshes and draw calls. There is no GPU: materials keep their
// property values, meshes keep and combine their arrays, and Graphics counts the meshes it is asked to draw.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        /// <summary>Every name is found: this stand-in has no shader sources to miss.</summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out var s)) _shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Property values by id, shared by Material and MaterialPropertyBlock.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        internal T Get<T>(int id) => _values.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetTexture(string name, Texture value) => _values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => _values[nameID] = value;
        public void SetMatrix(string name, Matrix4x4 value) => _values[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => _values[nameID] = value;
        public void SetFloat(string name, float value) => _values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
        public void SetVector(string name, Vector4 value) => _values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => _values[nameID] = value;
        public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => _values[nameID] = value;
    }

    public class Material : Object
    {
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private readonly MaterialPropertyBlock _props = new MaterialPropertyBlock();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get => _props.Get<Texture>(MainTex); set => _props.SetTexture(MainTex, value); }

        public void SetTexture(string name, Texture value) => _props.SetTexture(name, value);
        public void SetTexture(int nameID, Texture value) => _props.SetTexture(nameID, value);
        public void SetMatrix(string name, Matrix4x4 value) => _props.SetMatrix(name, value);
        public void SetMatrix(int nameID, Matrix4x4 value) => _props.SetMatrix(nameID, value);
        public void SetFloat(string name, float value) => _props.SetFloat(name, value);
        public void SetFloat(int nameID, float value) => _props.SetFloat(nameID, value);
        public void SetVector(string name, Vector4 value) => _props.SetVector(name, value);
        public void SetVector(int nameID, Vector4 value) => _props.SetVector(nameID, value);
        public void SetColor(string name, Color value) => _props.SetColor(name, value);
        public void SetColor(int nameID, Color value) => _props.SetColor(nameID, value);
        public void SetInt(int nameID, int value) => _props.SetFloat(nameID, value);

        /// <summary>Activates a pass for DrawMeshNow; false without a shader.</summary>
        public bool SetPass(int pass) => shader != null;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        internal int[] _triangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])value.Clone(); }
        public int vertexCount => _vertices.Length;

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                foreach (int i in value)
                    if (i < 0 || i >= _vertices.Length)
                        throw new ArgumentException("Mesh.triangles: an index is out of the vertex range");
                _triangles = (int[])value.Clone();
            }
        }

        /// <summary>A hint for the GPU upload; the stand-in keeps the arrays in memory either way.</summary>
        public void MarkDynamic() { }

        /// <summary>Reorders data for the GPU cache; the stand-in keeps the order, which leaves the mesh the same.</summary>
        public void Optimize() { }

        /// <summary>Replaces this mesh by the meshes given, each moved by its transform, as one sub-mesh.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>();
            var uv = new List<Vector2>();
            var c = new List<Color>();
            var t = new List<int>();
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                if (m == null) continue;
                var x = ci.transform;
                int offset = v.Count;
                foreach (var p in m._vertices)
                    v.Add(new Vector3(x.m00 * p.x + x.m01 * p.y + x.m02 * p.z + x.m03,
                                      x.m10 * p.x + x.m11 * p.y + x.m12 * p.z + x.m13,
                                      x.m20 * p.x + x.m21 * p.y + x.m22 * p.z + x.m23));
                for (int i = 0; i < m._vertices.Length; i++)
                {
                    uv.Add(i < m._uv.Length ? m._uv[i] : default);
                    c.Add(i < m._colors.Length ? m._colors[i] : Color.white);
                }
                foreach (int i in m._triangles) t.Add(i + offset);
            }
            _vertices = v.ToArray();
            _uv = uv.ToArray();
            _colors = c.ToArray();
            _triangles = t.ToArray();
        }
    }

    /// <summary>No screen: draws are counted (stand-in only: Graphics.drawnMeshes, Graphics.drawnTriangles).</summary>
    public static class Graphics
    {
        /// <summary>Stand-in only: meshes drawn since the start.</summary>
        public static int drawnMeshes { get; private set; }
        /// <summary>Stand-in only: triangles drawn since the start.</summary>
        public static long drawnTriangles { get; private set; }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            Count(mesh);
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            if (material == null) throw new ArgumentNullException(nameof(material));
            Count(mesh);
        }

        private static void Count(Mesh mesh)
        {
            drawnMeshes++;
            drawnTriangles += mesh._triangles.Length / 3;
        }
    }

    public static class GL
    {
        /// <summary>Clears the active render target; the stand-in keeps no pixels for render targets.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Renderer : Component { }

    public sealed class SpriteRenderer : Renderer
    {
        // Serialized, so that a copy of a prefab shows the same sprite.
        Sprite _sprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
    }
}
