// Part of the stand-in of the Unity engine (see README.md): PlayerPrefs, JsonUtility, Application,
// Resources with TextAsset, and Debug, plain C# that keeps what the game asks of them and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Priority of background loading threads (Application.backgroundLoadingPriority).</summary>
	public enum ThreadPriority
	{
		BelowNormal = 1,
		High = 4,
	}

	/// <summary>
	/// The player's application. LoadLevel, loadedLevel and CanStreamedLevelBeLoaded are in the scene part
	/// of the stand-in, hence partial.
	/// </summary>
	public static partial class Application
	{
		/// <summary>Host: set by Quit.</summary>
		public static bool quitRequested;
		/// <summary>Host: the last URL given to OpenURL, or null.</summary>
		public static string lastOpenedURL;

		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

		/// <summary>
		/// The folder named by UNITY_PERSISTENT_DATA_PATH (read each time), else one under the user's
		/// local data folder; created when missing. Forward slashes, as Unity gives.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				// Unity builds this path from the company and product names and reads no
				// environment variable; this stub uses UNITY_PERSISTENT_DATA_PATH, or a fixed
				// folder when it is unset.
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(root))
						root = Path.GetTempPath();
					path = Path.Combine(root, "unity3d", "DefaultCompany", "Game");
				}
				Directory.CreateDirectory(path);
				return path.Replace('\\', '/').TrimEnd('/');
			}
		}

		public static void Quit()
		{
			// Unity's Quit ends the player (the editor ignores it), but this stub only sets
			// quitRequested, and the program goes on running.
			quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// Unity opens the URL with the system's handler, but this stub only records it in
			// lastOpenedURL.
			lastOpenedURL = url;
		}

		/// <summary>Host: as at a new start of the player.</summary>
		internal static void ResetState()
		{
			quitRequested = false;
			lastOpenedURL = null;
			backgroundLoadingPriority = ThreadPriority.BelowNormal;
		}
	}

	/// <summary>
	/// Preferences kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
	/// Each key keeps its type: a getter of another type gives the default.
	/// </summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Unity keeps these preferences where each platform stores them, such as the registry on
		/// Windows, but this stub keeps all of them in this one JSON file in the data folder.
		/// </summary>
		const string FileName = "PlayerPrefs.json";

		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		static Store store;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

		/// <summary>The store of the current data folder, read from its file when the folder changed.</summary>
		static Store Current
		{
			get
			{
				string path = FilePath;
				if (store == null || path != loadedFrom)
					Load(path);
				return store;
			}
		}

		static void Load(string path)
		{
			store = null;
			try
			{
				if (File.Exists(path))
					store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
			}
			catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException)
			{
				store = null;
			}
			if (store == null)
				store = new Store();
			store.ints ??= new Dictionary<string, int>();
			store.floats ??= new Dictionary<string, float>();
			store.strings ??= new Dictionary<string, string>();
			loadedFrom = path;
		}

		static void Write(Store s)
		{
			string temp = loadedFrom + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(s, options));
			File.Move(temp, loadedFrom, true);
		}

		static void Remove(Store s, string key)
		{
			s.ints.Remove(key);
			s.floats.Remove(key);
			s.strings.Remove(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Current.ints.TryGetValue(key, out int v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Current.floats.TryGetValue(key, out float v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Current.strings.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Store s = Current;
			Remove(s, key);
			s.ints[key] = value;
			// Unity writes preferences to disk on PlayerPrefs.Save or when the player quits, but
			// this stub rewrites the file at once after each set.
			Write(s);
		}

		public static void SetFloat(string key, float value)
		{
			Store s = Current;
			Remove(s, key);
			s.floats[key] = value;
			Write(s);
		}

		public static void SetString(string key, string value)
		{
			Store s = Current;
			Remove(s, key);
			s.strings[key] = value ?? "";
			Write(s);
		}

		public static bool HasKey(string key)
		{
			Store s = Current;
			return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Store s = Current;
			s.ints.Clear();
			s.floats.Clear();
			s.strings.Clear();
			Write(s);
		}

		/// <summary>Host: reads the file again, as at a new start of the player.</summary>
		internal static void ResetState()
		{
			Load(FilePath);
		}
	}

	/// <summary>
	/// Unity's JSON of serializable fields: public or [SerializeField] instance fields that are not
	/// readonly or [NonSerialized], of numbers, bools, strings, enums, arrays and Lists of these, and
	/// nested [Serializable] classes and structs (a null one is written as a new one, to depth 10).
	/// </summary>
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			object o = FromJson(json, typeof(T));
			return o == null ? default : (T)o;
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				object target = Activator.CreateInstance(type, true);
				ReadObject(doc.RootElement, target, 0);
				return target;
			}
		}

		// Fields of the type and its bases, bases first, that Unity serializes.
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!f.IsPublic && !HasAttribute(f, "SerializeField"))
						continue;
					if (!Supported(f.FieldType, true))
						continue;
					yield return f;
				}
		}

		static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(true))
				if (a.GetType().Name == name || a.GetType().Name == name + "Attribute")
					return true;
			return false;
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool IsSerializableStruct(Type t) =>
			!t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) &&
			(t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal)) ||
			 t.IsValueType && t.Namespace == "UnityEngine");

		static bool Supported(Type t, bool allowCollection)
		{
			if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum)
				return true;
			if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
				return Supported(t.GetElementType(), false);
			if (allowCollection && IsList(t))
				return Supported(t.GetGenericArguments()[0], false);
			return IsSerializableStruct(t) && (!t.IsClass || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}

		static void Newline(StringBuilder sb, bool pretty, int indent)
		{
			if (!pretty)
				return;
			sb.Append('\n');
			sb.Append(' ', indent * 4);
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				Type ft = f.FieldType;
				if (depth >= MaxDepth && !(ft.IsPrimitive || ft == typeof(string) || ft.IsEnum))
					continue;
				if (!first)
					sb.Append(',');
				first = false;
				Newline(sb, pretty, depth + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, f.GetValue(obj), ft, pretty, depth + 1);
			}
			if (!first)
				Newline(sb, pretty, depth);
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
		{
			if (type == typeof(string))
				WriteString(sb, (string)value ?? "");
			else if (type == typeof(bool))
				sb.Append((bool)value ? "true" : "false");
			else if (type == typeof(char))
				sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
			else if (type == typeof(float))
				sb.Append(Number((float)value));
			else if (type == typeof(double))
				sb.Append(Number((double)value));
			else if (type.IsEnum)
				sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			else if (type.IsPrimitive)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (type.IsArray || IsList(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (value != null)
					foreach (object item in (IEnumerable)value)
					{
						if (!first)
							sb.Append(',');
						first = false;
						Newline(sb, pretty, depth + 1);
						WriteValue(sb, item, element, pretty, depth + 1);
					}
				if (!first)
					Newline(sb, pretty, depth);
				sb.Append(']');
			}
			else
				WriteObject(sb, value ?? Activator.CreateInstance(type, true), pretty, depth);
		}

		static string Number(double d)
		{
			if (double.IsNaN(d))
				return "\"NaN\"";
			if (double.IsInfinity(d))
				return d > 0 ? "\"Infinity\"" : "\"-Infinity\"";
			return d.ToString("R", CultureInfo.InvariantCulture);
		}

		static string Number(float f)
		{
			if (float.IsNaN(f) || float.IsInfinity(f))
				return Number((double)f);
			return f.ToString("R", CultureInfo.InvariantCulture);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// Sets the fields named in the JSON object; fields it leaves out, or gives a value of the wrong
		// kind, keep what they had.
		static void ReadObject(JsonElement json, object target, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (!json.TryGetProperty(f.Name, out JsonElement e))
					continue;
				if (TryRead(e, f.FieldType, depth + 1, out object value))
					f.SetValue(target, value);
			}
		}

		static bool TryRead(JsonElement e, Type type, int depth, out object value)
		{
			value = null;
			try
			{
				if (type == typeof(string))
				{
					if (e.ValueKind == JsonValueKind.String)
						value = e.GetString();
					return e.ValueKind == JsonValueKind.String || e.ValueKind == JsonValueKind.Null;
				}
				if (type == typeof(bool))
				{
					if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
						value = e.GetBoolean();
					else if (e.ValueKind == JsonValueKind.Number)
						value = e.GetDouble() != 0;
					return value != null;
				}
				if (type.IsPrimitive || type.IsEnum)
				{
					double d;
					if (e.ValueKind == JsonValueKind.Number)
					{
						if (e.TryGetInt64(out long l) && type != typeof(float) && type != typeof(double))
						{
							value = type.IsEnum ? Enum.ToObject(type, l) : Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
							return true;
						}
						d = e.GetDouble();
					}
					else if (e.ValueKind == JsonValueKind.String && (type == typeof(float) || type == typeof(double)))
					{
						string s = e.GetString();
						if (s == "NaN") d = double.NaN;
						else if (s == "Infinity") d = double.PositiveInfinity;
						else if (s == "-Infinity") d = double.NegativeInfinity;
						else if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
					}
					else if (e.ValueKind == JsonValueKind.String && type.IsEnum)
					{
						if (!Enum.TryParse(type, e.GetString(), out value))
							return false;
						return true;
					}
					else
						return false;
					if (type == typeof(float))
						value = (float)d;
					else if (type == typeof(double))
						value = d;
					else if (type.IsEnum)
						value = Enum.ToObject(type, (long)d);
					else
						value = Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
					return true;
				}
				if (type.IsArray || IsList(type))
				{
					if (e.ValueKind == JsonValueKind.Null)
						return true;
					if (e.ValueKind != JsonValueKind.Array)
						return false;
					Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					var items = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						if (!TryRead(item, element, depth, out object v))
							v = element.IsValueType ? Activator.CreateInstance(element) : null;
						items.Add(v);
					}
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, items.Count);
						for (int i = 0; i < items.Count; i++)
							array.SetValue(items[i], i);
						value = array;
					}
					else
					{
						var list = (IList)Activator.CreateInstance(type);
						foreach (object v in items)
							list.Add(v);
						value = list;
					}
					return true;
				}
				if (depth > MaxDepth)
					return false;
				if (e.ValueKind == JsonValueKind.Null)
					return !type.IsValueType;
				if (e.ValueKind != JsonValueKind.Object)
					return false;
				value = Activator.CreateInstance(type, true);
				ReadObject(e, value, depth);
				return true;
			}
			catch (Exception x) when (x is OverflowException || x is InvalidCastException || x is FormatException)
			{
				value = null;
				return false;
			}
		}
	}

	/// <summary>Text or bytes of a file under Resources.</summary>
	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				ReadOnlySpan<byte> span = data;
				if (span.Length >= 3 && span[0] == 0xEF && span[1] == 0xBB && span[2] == 0xBF)
					span = span.Slice(3);
				return Encoding.UTF8.GetString(span);
			}
		}

		public override string ToString() => text;
	}

	/// <summary>
	/// Assets by path: what the host added, else a file under the Resources folder beside the game's
	/// assembly as a TextAsset, else null.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> added = new Dictionary<string, List<Object>>();
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();
		static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		/// <summary>Host: an asset that Load finds under this path (one per type; a newer one of the same type replaces it).</summary>
		public static void Add(string path, Object asset)
		{
			if (!added.TryGetValue(path, out List<Object> list))
				added[path] = list = new List<Object>();
			list.RemoveAll(a => (object)a == null || a.GetType() == asset.GetType());
			list.Add(asset);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			if (systemTypeInstance == null)
				systemTypeInstance = typeof(Object);
			if (added.TryGetValue(path, out List<Object> list))
				foreach (Object asset in list)
					if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
						return asset;
			// Unity loads any asset type from the Resources folders built into the player, but
			// this stub finds other types only when the host added them; any other load gives a
			// TextAsset or null.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			if (texts.TryGetValue(path, out TextAsset cached))
				return cached;
			string file = FindFile(path);
			if (file == null)
				return null;
			var text = new TextAsset(File.ReadAllBytes(file));
			text.name = Path.GetFileNameWithoutExtension(file);
			texts[path] = text;
			return text;
		}

		// The file under Resources/ whose path without extension is the given one (case as given first).
		static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/').TrimStart('/'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (string.IsNullOrEmpty(name) || !Directory.Exists(dir))
				return null;
			foreach (string ext in textExtensions)
				if (File.Exists(full + ext))
					return full + ext;
			string found = null;
			foreach (string file in Directory.GetFiles(dir))
			{
				if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					continue;
				string stem = Path.GetFileNameWithoutExtension(file);
				if (stem == name)
					return file;
				if (found == null && string.Equals(stem, name, StringComparison.OrdinalIgnoreCase))
					found = file;
			}
			return found;
		}

		/// <summary>Host: forgets what the host added and what was read.</summary>
		internal static void ResetState()
		{
			added.Clear();
			texts.Clear();
		}
	}

	/// <summary>
	/// Log writes to the console only when the environment variable UNITY_LOG is set;
	/// LogError always writes to the error stream and is kept in errors. Drawing does nothing.
	/// </summary>
	public static class Debug
	{
		/// <summary>Host: the messages of LogError since the last reset.</summary>
		public static readonly List<string> errors = new List<string>();

		static string Text(object message) => message == null ? "Null" : message.ToString();

		static bool Verbose => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_LOG"));

		public static void Log(object message)
		{
			// Unity logs every message, but this stub drops them unless UNITY_LOG is set.
			if (Verbose)
				Console.WriteLine(Text(message));
		}

		public static void LogError(object message)
		{
			string text = Text(message);
			errors.Add(text);
			Console.Error.WriteLine("Error: " + text);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		/// <summary>Host: forgets the errors.</summary>
		internal static void ResetState()
		{
			errors.Clear();
		}
	}
}
