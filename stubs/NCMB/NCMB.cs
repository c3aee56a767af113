// Stand-in for the NCMB backend SDK: a local store, one JSON file per class ({NCMB_DATA_DIR}/{ClassName}.json, an array of objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace NCMB
{
	public static class NCMBSettings
	{
		/// <summary>True when NCMB_DATA_DIR names the data folder.</summary>
		public static bool _isInitialized => !string.IsNullOrEmpty(Dir);
		internal static string Dir => Environment.GetEnvironmentVariable("NCMB_DATA_DIR");
	}

	public class NCMBException : Exception
	{
		public NCMBException(string message, Exception inner = null) : base(message, inner) { }
	}

	public delegate void NCMBQueryCallback<T>(List<T> objList, NCMBException e);

	/// <summary>Work done on the main thread at the start of the next frame, as the SDK calls back.</summary>
	static class NCMBStore
	{
		static List<Action> pending = new List<Action>();

		static NCMBStore()
		{
			EngineLoop.FrameStarted += Run;
			EngineLoop.Resetting += () => pending.Clear();
		}

		static void Run()
		{
			var now = pending;
			pending = new List<Action>();
			foreach (var a in now)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Post(Action a) => pending.Add(a);

		static string PathOf(string className)
		{
			if (!NCMBSettings._isInitialized) throw new NCMBException("NCMB is not initialized (NCMB_DATA_DIR is not set).");
			return Path.Combine(NCMBSettings.Dir, className + ".json");
		}

		/// <summary>The class's records; none when its file does not exist yet.</summary>
		internal static List<Dictionary<string, object>> Load(string className)
		{
			var path = PathOf(className);
			if (!File.Exists(path)) return new List<Dictionary<string, object>>();
			try
			{
				using var doc = JsonDocument.Parse(File.ReadAllText(path));
				return doc.RootElement.EnumerateArray().Select(x => (Dictionary<string, object>)Plain(x)).ToList();
			}
			catch (Exception e) { throw new NCMBException($"Cannot read {path}: {e.Message}", e); }
		}

		internal static void Store(string className, List<Dictionary<string, object>> records)
		{
			var path = PathOf(className);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonSerializer.Serialize(records, new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (Exception e) { throw new NCMBException($"Cannot write {path}: {e.Message}", e); }
		}

		/// <summary>JSON as plain .NET values: long or double, bool, string, null, List, Dictionary.</summary>
		static object Plain(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Number => e.TryGetInt64(out var l) ? (object)l : e.GetDouble(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			JsonValueKind.Array => e.EnumerateArray().Select(Plain).ToList(),
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value)),
			_ => null,
		};

		/// <summary>Numbers compare as numbers, strings ordinally; null when the two cannot be compared.</summary>
		internal static int? Compare(object a, object b)
		{
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is string s && b is string t) return string.CompareOrdinal(s, t);
			if (a is bool x && b is bool y) return x.CompareTo(y);
			return null;
		}

		static bool IsNumber(object o) => o is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;
	}

	public class NCMBObject
	{
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ClassName { get; }
		public string ObjectId { get; private set; }

		public NCMBObject(string className) => ClassName = className;

		/// <summary>The field's value; null when absent.</summary>
		public object this[string key]
		{
			get => fields.TryGetValue(key, out var v) ? v : null;
			set => fields[key] = value;
		}

		internal static NCMBObject From(string className, Dictionary<string, object> record)
		{
			var o = new NCMBObject(className);
			foreach (var p in record)
				if (p.Key == "objectId") o.ObjectId = p.Value as string;
				else o.fields[p.Key] = p.Value;
			return o;
		}

		/// <summary>Adds the object to its class file, or updates its record; calls back on a later frame.</summary>
		public void SaveAsync(Action<NCMBException> callback = null) => NCMBStore.Post(() =>
		{
			NCMBException error = null;
			try
			{
				var records = NCMBStore.Load(ClassName);
				ObjectId ??= Guid.NewGuid().ToString("N");
				var record = new Dictionary<string, object>(fields) { ["objectId"] = ObjectId };
				int i = records.FindIndex(x => x.TryGetValue("objectId", out var id) && id as string == ObjectId);
				if (i >= 0) records[i] = record; else records.Add(record);
				NCMBStore.Store(ClassName, records);
			}
			catch (NCMBException e) { error = e; }
			callback?.Invoke(error);
		});
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string className;
		readonly List<Func<NCMBObject, bool>> filters = new List<Func<NCMBObject, bool>>();
		string orderKey;

		/// <summary>Most records a find returns.</summary>
		public int Limit { get; set; } = 100;

		public NCMBQuery(string className) => this.className = className;

		public NCMBQuery<T> WhereEqualTo(string key, object value)
		{
			filters.Add(o => NCMBStore.Compare(o[key], value) is int c ? c == 0 : Equals(o[key], value));
			return this;
		}

		public NCMBQuery<T> WhereGreaterThan(string key, object value)
		{
			filters.Add(o => NCMBStore.Compare(o[key], value) > 0);
			return this;
		}

		/// <summary>Highest first; records without a comparable value go last.</summary>
		public NCMBQuery<T> OrderByDescending(string key)
		{
			orderKey = key;
			return this;
		}

		/// <summary>Only NCMBObject itself is supported as T.</summary>
		List<T> Matches()
		{
			var list = NCMBStore.Load(className).Select(r => NCMBObject.From(className, r)).Where(o => filters.All(f => f(o))).ToList();
			if (orderKey != null) list = list.OrderBy(o => o, Comparer<NCMBObject>.Create(Descending)).ToList();
			return list.Cast<T>().ToList();
		}

		int Descending(NCMBObject a, NCMBObject b)
		{
			object x = a[orderKey], y = b[orderKey];
			return NCMBStore.Compare(y, x) ?? (x == null ? 1 : 0) - (y == null ? 1 : 0);
		}

		/// <summary>Calls back on a later frame with the matching objects, or with the error.</summary>
		public void FindAsync(NCMBQueryCallback<T> callback) => NCMBStore.Post(() =>
		{
			List<T> list;
			try { list = Matches(); }
			catch (NCMBException e) { callback(new List<T>(), e); return; }
			callback(list.Take(Limit).ToList(), null);
		});

		public void CountAsync(Action<int, NCMBException> callback) => NCMBStore.Post(() =>
		{
			int n;
			try { n = Matches().Count; }
			catch (NCMBException e) { callback(0, e); return; }
			callback(n, null);
		});
	}
}
