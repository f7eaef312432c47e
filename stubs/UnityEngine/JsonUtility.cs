// Stand-in for the Unity engine: JsonUtility.FromJsonOverwrite, filling serialized fields from JSON by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			using (JsonDocument doc = JsonDocument.Parse(json ?? "{}", new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				fill(doc.RootElement, objectToOverwrite);
		}

		static bool is_engine(Type t) { return t.Assembly == typeof(JsonUtility).Assembly; }

		static object fill(JsonElement e, object target)
		{
			if (e.ValueKind != JsonValueKind.Object) return target;
			var fields = new Dictionary<string, FieldInfo>();
			for (Type t = target.GetType(); t != null && t != typeof(object) && !is_engine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!fields.ContainsKey(f.Name) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						fields[f.Name] = f;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f;
				object v;
				if (fields.TryGetValue(p.Name, out f) && convert(p.Value, f.FieldType, f.GetValue(target), out v)) f.SetValue(target, v);
			}
			return target;
		}

		static bool serializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t);
		}

		static bool convert(JsonElement e, Type t, object current, out object v)
		{
			v = null;
			try
			{
				if (t == typeof(string))
				{
					if (e.ValueKind == JsonValueKind.String) v = e.GetString();
					else if (e.ValueKind != JsonValueKind.Null) v = e.GetRawText();
					return true;
				}
				if (t.IsEnum)
				{
					if (e.ValueKind == JsonValueKind.String) v = Enum.Parse(t, e.GetString(), true);
					else if (e.ValueKind == JsonValueKind.Number) v = Enum.ToObject(t, e.GetInt64());
					else return false;
					return true;
				}
				if (t == typeof(bool))
				{
					if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { v = e.GetBoolean(); return true; }
					if (e.ValueKind == JsonValueKind.Number) { v = e.GetDouble() != 0; return true; }
					return false;
				}
				if (t.IsPrimitive || t == typeof(decimal))
				{
					if (e.ValueKind != JsonValueKind.Number) return false;
					v = t == typeof(float) || t == typeof(double) ? Convert.ChangeType(e.GetDouble(), t) : Convert.ChangeType(e.GetDecimal(), t);
					return true;
				}
				// Only one-dimensional arrays and [Serializable] classes and structs are filled,
				// so a List<T> field is left as it was in this stub, whereas Unity's JsonUtility
				// fills List<T> fields too.
				if (t.IsArray && t.GetArrayRank() == 1)
				{
					if (e.ValueKind == JsonValueKind.Null) return true;
					if (e.ValueKind != JsonValueKind.Array) return false;
					Type et = t.GetElementType();
					Array a = Array.CreateInstance(et, e.GetArrayLength());
					int i = 0;
					foreach (JsonElement x in e.EnumerateArray()) { object ev; if (convert(x, et, null, out ev) && ev != null) a.SetValue(ev, i); i++; }
					v = a;
					return true;
				}
				if (serializable(t))
				{
					if (e.ValueKind == JsonValueKind.Null) { if (t.IsValueType) return false; return true; }
					if (e.ValueKind != JsonValueKind.Object) return false;
					v = fill(e, current ?? Activator.CreateInstance(t, true));
					return true;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is InvalidOperationException || ex is InvalidCastException) { }
			return false;
		}
	}
}
