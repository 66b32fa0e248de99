// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of an object's serialized fields, by Unity's rules
// (public and [SerializeField] instance fields of [Serializable] types, lists, arrays, enums as numbers; no
// dictionaries; references to UnityEngine.Object are neither written nor read). System.Text.Json underneath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint) => ToJson(obj, prettyPrint, null);

		// Asset files (AssetDatabase.CreateAsset) name the asset's type in a first "m_Script" member.
		internal static string ToJson(object obj, bool prettyPrint, string scriptType)
		{
			if (obj == null) return "";
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Indented = prettyPrint, IndentSize = 4 }))
				WriteObject(writer, obj, obj.GetType(), 0, scriptType);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object target = Create(type);
			using (JsonDocument doc = Parse(json)) return ReadObject(doc.RootElement, target, type, 0);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrWhiteSpace(json)) return;
			using (JsonDocument doc = Parse(json)) ReadObject(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
		}

		static JsonDocument Parse(string json)
		{
			try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		// Serialized fields of a type: bases first; for UnityEngine.Object types, the engine's own base classes hold none.
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type type)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue(type, out FieldInfo[] found)) return found;
				var chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					if (typeof(Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine")) break;
					chain.Insert(0, t);
				}
				var list = new List<FieldInfo>();
				foreach (Type t in chain)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType))
							list.Add(f);
				return s_fields[type] = list.ToArray();
			}
		}

		static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		static bool IsSerializable(Type t)
		{
			if (IsPlain(t)) return true;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSerializable(e);
			// A field of a UnityEngine.Object type fails this test, so it is dropped from the
			// JSON; Unity's JsonUtility instead writes such a reference as an object holding its
			// instance ID.
			return IsComposite(t);
		}

		// A [Serializable] class or struct of the game or the engine (not the .NET library's collections, delegates...).
		// Fields that reference UnityEngine.Object (alone or in a list) are left alone: neither written nor read.
		static bool IsComposite(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
			&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t)
			&& !typeof(Object).IsAssignableFrom(t);

		static object Create(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- writing

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth, string scriptType = null)
		{
			w.WriteStartObject();
			if (scriptType != null) w.WriteString("m_Script", scriptType);
			if (type == typeof(Rect))
			{
				var r = (Rect)obj;
				w.WriteNumber("x", r.x); w.WriteNumber("y", r.y); w.WriteNumber("width", r.width); w.WriteNumber("height", r.height);
			}
			else if (depth <= MaxDepth)
			{
				foreach (FieldInfo f in Fields(type))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) WriteReal(w, (float)v, ((float)v).ToString("R", CultureInfo.InvariantCulture));
			else if (t == typeof(double)) WriteReal(w, (double)v, ((double)v).ToString("R", CultureInfo.InvariantCulture));
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t == typeof(decimal)) w.WriteNumberValue((decimal)v);
			else if (t == typeof(char)) w.WriteNumberValue((char)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (ElementType(t) is Type e)
			{
				w.WriteStartArray();
				if (v != null && depth <= MaxDepth)
					foreach (object item in (IEnumerable)v) WriteValue(w, item, e, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, v ?? Create(t), t, depth);
		}

		static void WriteReal(Utf8JsonWriter w, double v, string text)
		{
			if (double.IsFinite(v)) w.WriteRawValue(text);
			else w.WriteStringValue(text);
		}

		// ---- reading

		static object ReadObject(JsonElement e, object target, Type type, int depth)
		{
			if (e.ValueKind != JsonValueKind.Object)
			{
				if (depth == 0) throw new ArgumentException("JSON must represent an object type.");
				return target;
			}
			if (type == typeof(Rect))
			{
				var r = (Rect)target;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					float f = (float)ReadValue(p.Value, typeof(float), 0f, depth + 1);
					switch (p.Name) { case "x": r.x = f; break; case "y": r.y = f; break; case "width": r.width = f; break; case "height": r.height = f; break; }
				}
				return r;
			}
			foreach (FieldInfo f in Fields(type))
				if (e.TryGetProperty(f.Name, out JsonElement v))
					f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target), depth + 1));
			return target;
		}

		static object ReadValue(JsonElement e, Type t, object existing, int depth)
		{
			try
			{
				if (t == typeof(string))
					return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
				if (t == typeof(bool))
					return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
				if (t.IsEnum)
				{
					if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
					return Enum.ToObject(t, e.GetInt64());
				}
				if (t.IsPrimitive || t == typeof(decimal))
				{
					string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
					if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
						return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
					if (t == typeof(char)) return (char)ulong.Parse(text, CultureInfo.InvariantCulture);
					return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException || ex is ArgumentException)
			{
				return existing;
			}
			if (ElementType(t) is Type et)
			{
				if (e.ValueKind != JsonValueKind.Array) return existing;
				var items = e.EnumerateArray().Select(x => ReadValue(x, et, et.IsValueType ? Activator.CreateInstance(et) : null, depth)).ToList();
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in items) list.Add(item);
				return list;
			}
			if (e.ValueKind != JsonValueKind.Object) return existing;
			return ReadObject(e, existing ?? Create(t), t, depth);
		}
	}
}
