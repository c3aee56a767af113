// Stand-in for UnityEngine: JsonUtility, following Unity's serialized-field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var options = new JsonSerializerOptions { WriteIndented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			return (Write(obj, obj.GetType(), 0) ?? new JsonObject()).ToJsonString(options);
		}

		public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;
			object target;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) target = ScriptableObject.CreateInstance(type);
			else if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
			else target = Activator.CreateInstance(type, true);
			return Read(Parse(json), type, target, 0);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (!string.IsNullOrWhiteSpace(json)) Read(Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
		}

		static JsonNode Parse(string json)
		{
			try { return JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		static Type Element(Type t) =>
			t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		static bool Supported(Type t)
		{
			// Nested arrays or lists pass this check in this stub, though Unity does not serialize
			// a collection of collections.
			if (Element(t) is Type e) return Supported(e);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			// Fields holding UnityEngine.Object references are dropped in this stub, while Unity
			// writes them as an instance ID.
			return !typeof(Object).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
				&& t.IsDefined(typeof(SerializableAttribute), false);
		}

		static List<FieldInfo> Fields(Type type)
		{
			var fields = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && (t.Namespace != "UnityEngine" || t.IsValueType); t = t.BaseType)
			{
				var level = new List<FieldInfo>();
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType)) level.Add(f);
				fields.InsertRange(0, level);
			}
			return fields;
		}

		static JsonNode Write(object value, Type type, int depth)
		{
			if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
			if (type == typeof(bool)) return JsonValue.Create((bool)value);
			if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
			if (type == typeof(float)) return float.IsFinite((float)value) ? JsonValue.Create((float)value) : JsonValue.Create(((float)value).ToString(CultureInfo.InvariantCulture));
			if (type == typeof(double)) return double.IsFinite((double)value) ? JsonValue.Create((double)value) : JsonValue.Create(((double)value).ToString(CultureInfo.InvariantCulture));
			if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
			if (depth > MaxDepth) return null;
			if (Element(type) is Type e)
			{
				var array = new JsonArray();
				if (value != null)
					foreach (var item in (IList)value) array.Add(Write(item, e, depth + 1));
				return array;
			}
			if (value == null)
			{
				try { value = Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { return new JsonObject(); }
			}
			var obj = new JsonObject();
			foreach (var f in Fields(type))
				if (Write(f.GetValue(value), f.FieldType, depth + 1) is JsonNode node) obj[f.Name] = node;
			return obj;
		}

		static double Number(JsonNode node) =>
			node.GetValueKind() == JsonValueKind.String ? double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture) : node.GetValue<double>();

		static object Read(JsonNode node, Type type, object current, int depth)
		{
			if (node == null) return current;
			if (type == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
			if (type == typeof(bool)) return node.GetValue<bool>();
			if (type == typeof(float)) return (float)Number(node);
			if (type == typeof(double)) return Number(node);
			if (type.IsEnum || type.IsPrimitive)
			{
				var l = node.AsValue().TryGetValue(out long v) ? v : (long)Math.Round(Number(node));
				return type.IsEnum ? Enum.ToObject(type, l) : Convert.ChangeType(l, type);
			}
			if (Element(type) is Type e)
			{
				if (node is not JsonArray array) return current;
				var list = type.IsArray ? Array.CreateInstance(e, array.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < array.Count; i++)
				{
					var item = Read(array[i], e, e.IsValueType ? Activator.CreateInstance(e) : null, depth + 1);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			if (node is not JsonObject obj || depth > MaxDepth) return current;
			current ??= Activator.CreateInstance(type, true);
			foreach (var f in Fields(type))
				if (obj.TryGetPropertyValue(f.Name, out var child))
					f.SetValue(current, Read(child, f.FieldType, f.GetValue(current), depth + 1));
			return current;
		}
	}
}
