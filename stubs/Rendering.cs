// Part of the stand-in of the Unity engine (see README.md): shaders, materials, meshes, renderers,
// cameras, particle systems, the screen, the cursor, quality settings and immediate-mode drawing.
// They hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Named float and vector (colour) values of a material or property block. A sheet once handed
	// out is never changed in place, so copies may share one.
	sealed class PropertySheet
	{
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public PropertySheet Copy()
		{
			PropertySheet s = new PropertySheet();
			foreach (KeyValuePair<string, float> p in floats) s.floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in vectors) s.vectors[p.Key] = p.Value;
			return s;
		}

		public static Vector4 ToVector(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static Color ToColor(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
	}

	/// <summary>A shader by name, and the global shader values.</summary>
	public sealed class Shader : Object
	{
		static PropertySheet globals = new PropertySheet();

		public static void SetGlobalFloat(string name, float value) { globals.floats[name] = value; }
		public static float GetGlobalFloat(string name) { return globals.floats.TryGetValue(name, out float v) ? v : 0f; }
		public static void SetGlobalVector(string name, Vector4 value) { globals.vectors[name] = value; }
		public static Vector4 GetGlobalVector(string name) { return globals.vectors.TryGetValue(name, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public static void SetGlobalColor(string name, Color value) { globals.vectors[name] = PropertySheet.ToVector(value); }
		public static Color GetGlobalColor(string name) { return PropertySheet.ToColor(GetGlobalVector(name)); }

		/// <summary>Host: forgets the global values (and the image effects' globals).</summary>
		internal static void ResetState()
		{
			globals = new PropertySheet();
			AnalogGlitch.ResetState();
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	/// <summary>A shader with its values; color is the "_Color" value and starts white.</summary>
	public class Material : Object
	{
		PropertySheet sheet = new PropertySheet();
		// The renderer whose own copy this is (see Renderer.material).
		internal Renderer owner;

		public Vector2 mainTextureOffset = new Vector2(0f, 0f);
		public Vector2 mainTextureScale = new Vector2(1f, 1f);

		public Material(Shader shader)
		{
			SetColor("_Color", Color.white);
		}

		/// <summary>A copy of source: its name and values.</summary>
		public Material(Material source)
		{
			name = source.name;
			sheet = source.sheet.Copy();
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.sheet = sheet.Copy();
			copy.owner = null;
			return copy;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetFloat(string name, float value) { sheet.floats[name] = value; }
		public void SetVector(string name, Vector4 value) { sheet.vectors[name] = value; }
		public Vector4 GetVector(string name) { return sheet.vectors.TryGetValue(name, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public void SetColor(string name, Color value) { sheet.vectors[name] = PropertySheet.ToVector(value); }
		public Color GetColor(string name) { return PropertySheet.ToColor(GetVector(name)); }
	}

	/// <summary>Values a renderer uses over its materials' own.</summary>
	public sealed class MaterialPropertyBlock
	{
		internal PropertySheet sheet = new PropertySheet();

		public Vector4 GetVector(string name) { return sheet.vectors.TryGetValue(name, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public void SetColor(string name, Color value) { sheet.vectors[name] = PropertySheet.ToVector(value); }
		public Color GetColor(string name) { return PropertySheet.ToColor(GetVector(name)); }
	}

	/// <summary>
	/// Holds materials. Reading material or materials gives this renderer its own copies of the
	/// shared ones (once), like Unity; assigning puts the given material in place.
	/// </summary>
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		PropertySheet block = new PropertySheet();
		bool enabledField = true;

		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		internal override bool IsEnabled { get { return enabledField; } }

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return shared.Length == 0 ? null : shared[0]; }
			set
			{
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material material
		{
			get { return shared.Length == 0 ? null : Own(0); }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Own(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		// The material in slot i, first replaced by this renderer's own copy if it is not one.
		Material Own(int i)
		{
			Material m = shared[i];
			if (m == null || (object)m.owner == this) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.owner = this;
			shared = (Material[])shared.Clone();
			shared[i] = copy;
			return copy;
		}

		/// <summary>Copies the renderer's property values into properties (cleared first).</summary>
		public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.sheet = block.Copy(); }
		/// <summary>Keeps a copy of the block's values; null clears them.</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties == null ? new PropertySheet() : properties.sheet.Copy(); }

		/// <summary>Enabled, on an active object, and its position within the view of an enabled camera.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabledField || !gameObject.activeInHierarchy) return false;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.Sees(transform.position)) return true;
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	/// <summary>A line through its points (2 to start with).</summary>
	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public float widthMultiplier = 1f;

		/// <summary>An index outside the line's points is ignored.</summary>
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) return;
			Vector3[] p = (Vector3[])positions.Clone();
			p[index] = position;
			positions = p;
		}

		public Vector3 GetPosition(int index) { return index < 0 || index >= positions.Length ? Vector3.zero : positions[index]; }

		public void SetWidth(float start, float end)
		{
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	/// <summary>Reading mesh gives this filter its own copy of the shared mesh (once), like Unity.</summary>
	public sealed class MeshFilter : Component
	{
		Mesh shared;

		public Mesh sharedMesh { get { return shared; } set { shared = value; } }

		public Mesh mesh
		{
			get
			{
				if (shared == null)
				{
					shared = new Mesh();
					shared.owner = this;
				}
				else if ((object)shared.owner != this)
				{
					Mesh copy = shared.Copy();
					copy.name = shared.name + " Instance";
					copy.owner = this;
					shared = copy;
				}
				return shared;
			}
			set { shared = value; }
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	/// <summary>Vertex data. Arrays go in and come out as copies.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] verticesField = new Vector3[0];
		Vector3[] normalsField = new Vector3[0];
		Vector2[] uvField = new Vector2[0];
		Color[] colorsField = new Color[0];
		int[] trianglesField = new int[0];
		// The mesh filter whose own copy this is (see MeshFilter.mesh).
		internal MeshFilter owner;

		public Mesh() { }

		internal Mesh Copy()
		{
			return (Mesh)CloneAsset();
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.owner = null;
			m.verticesField = (Vector3[])verticesField.Clone();
			m.normalsField = (Vector3[])normalsField.Clone();
			m.uvField = (Vector2[])uvField.Clone();
			m.colorsField = (Color[])colorsField.Clone();
			m.trianglesField = (int[])trianglesField.Clone();
			return m;
		}

		static T[] CopyOf<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return CopyOf(verticesField); } set { verticesField = CopyOf(value); } }
		public Vector2[] uv { get { return CopyOf(uvField); } set { uvField = CopyOf(value); } }
		public Color[] colors { get { return CopyOf(colorsField); } set { colorsField = CopyOf(value); } }

		/// <summary>Nothing to do: the stand-in keeps no bounds.</summary>
		public void RecalculateBounds() { }

		/// <summary>
		/// This mesh becomes all the given meshes in one, each moved by its transform matrix.
		/// Normals, uv and colours are kept when any part has them (zero, zero and white where a part lacks them).
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cs = new List<Color>();
			List<int> t = new List<int>();
			bool hasNormals = false, hasUv = false, hasColors = false;
			foreach (CombineInstance ci in combine)
				if (ci.mesh != null)
				{
					hasNormals |= ci.mesh.normalsField.Length > 0;
					hasUv |= ci.mesh.uvField.Length > 0;
					hasColors |= ci.mesh.colorsField.Length > 0;
				}
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int start = v.Count;
				for (int i = 0; i < m.verticesField.Length; i++)
				{
					Vector3 p = m.verticesField[i];
					v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
					if (hasNormals)
					{
						Vector3 q = i < m.normalsField.Length ? m.normalsField[i] : Vector3.zero;
						n.Add(useMatrices ? ci.transform.MultiplyVector(q).normalized : q);
					}
					if (hasUv) uvs.Add(i < m.uvField.Length ? m.uvField[i] : Vector2.zero);
					if (hasColors) cs.Add(i < m.colorsField.Length ? m.colorsField[i] : Color.white);
				}
				foreach (int index in m.trianglesField) t.Add(index + start);
			}
			verticesField = v.ToArray();
			normalsField = n.ToArray();
			uvField = uvs.ToArray();
			colorsField = cs.ToArray();
			trianglesField = t.ToArray();
		}
	}

	/// <summary>
	/// A camera. The view is taken as orthographic, centred on the transform's position, over the
	/// whole screen (Screen.width × Screen.height), orthographicSize being half its height in world units.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public int eventMask = -1;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		/// <summary>The viewport, in parts of the screen.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
					foreach (Camera c in g.GetComponents<Camera>())
						if (c.enabled) return c;
				return null;
			}
		}

		/// <summary>The viewport's height in pixels.</summary>
		public int pixelHeight { get { return Span(rect.y, rect.height, Screen.height); } }

		static int Span(float start, float size, int screen)
		{
			float a = Mathf.Clamp01(start), b = Mathf.Clamp01(start + size);
			return (int)Math.Round(Math.Max(0f, b - a) * screen);
		}

		// World units per screen pixel.
		float WorldPerPixel { get { return Screen.height <= 0 ? 0f : 2f * orthographicSize / Screen.height; } }

		/// <summary>Pixels from the screen's bottom left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = WorldPerPixel;
			float perUnit = k == 0f ? 0f : 1f / k;
			return new Vector3((position.x - c.x) * perUnit + Screen.width / 2f, (position.y - c.y) * perUnit + Screen.height / 2f, position.z - c.z);
		}

		/// <summary>The world point under a screen pixel, position.z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = WorldPerPixel;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * k, c.y + (position.y - Screen.height / 2f) * k, c.z + position.z);
		}

		/// <summary>From the near plane under the pixel, straight ahead (+z).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
		}

		internal bool Sees(Vector3 p)
		{
			Vector3 c = transform.position;
			float halfHeight = Math.Abs(orthographicSize);
			float halfWidth = Screen.height <= 0 ? 0f : halfHeight * Screen.width / Screen.height;
			return Math.Abs(p.x - c.x) <= halfWidth && Math.Abs(p.y - c.y) <= halfHeight;
		}
	}

	/// <summary>Holds its start values and whether it plays; simulates no particles.</summary>
	public sealed class ParticleSystem : Component
	{
		bool playing;

		public float startLifetime = 5f;
		public float startSize = 1f;

		public bool isPlaying { get { return playing; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.playing = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.playing = false;
		}

		public void Emit(int count) { }

		/// <summary>Like Unity, the system is left paused.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.playing = false;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	/// <summary>A 1280×720 window to start with.</summary>
	public static class Screen
	{
		static readonly int[,] sizes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen = false;

		/// <summary>The supported sizes, smallest first.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] r = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < r.Length; i++) r[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
				return r;
			}
		}

		/// <summary>The size the game runs at.</summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		/// <summary>Host: restores the defaults, and those of the cursor, quality settings, GL and gizmos.</summary>
		internal static void ResetState()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			QualitySettings.ResetState();
			GL.wireframe = false;
			Gizmos.color = Color.white;
		}
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState = CursorLockMode.None;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;

		internal static void ResetState()
		{
			vSyncCount = 1;
		}
	}

	/// <summary>Editor drawing: the colour is kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GL
	{
		public static bool wireframe;
	}

	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	/// <summary>Immediate-mode UI: nothing is drawn; the labels are kept for the host.</summary>
	public static class GUI
	{
		/// <summary>Host: the text of each Label drawn in this frame's OnGUI.</summary>
		public static readonly List<string> labels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}
}
