// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode as GameManager uses them, parsed with System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		// A missing key reads as null.
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual string Value { get { return ""; } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(a, b); }
		public static bool operator !=(JSONNode a, object b) { return !ReferenceEquals(a, b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONClass : JSONNode
	{
		internal readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
		public override JSONNode this[string key] { get { JSONNode n; dict.TryGetValue(key, out n); return n; } }
	}

	/// <summary>
	/// This stub's JSONArray can only be enumerated, with no int indexer or Count as in SimpleJSON.
	/// </summary>
	public class JSONArray : JSONNode
	{
		internal readonly List<JSONNode> list = new List<JSONNode>();
		public List<JSONNode>.Enumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class JSONData : JSONNode
	{
		readonly string data;
		public JSONData(string data) { this.data = data; }
		public override string Value { get { return data; } }
	}

	public static class JSON
	{
		// Empty or malformed text gives null.
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(aJSON)) return From(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass o = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) o.dict[p.Name] = From(p.Value);
					return o;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement x in e.EnumerateArray()) a.list.Add(From(x));
					return a;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				default:
					return new JSONData(e.GetRawText());
			}
		}
	}
}
