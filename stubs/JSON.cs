// Small working replacements for the JSONObject and MiniJSON libraries, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
	private readonly JsonNode m_Node;

	/// <summary>Text that is not JSON gives an object without fields.</summary>
	public JSONObject(string str)
	{
		try { m_Node = JsonNode.Parse(str); } catch (JsonException) { m_Node = null; }
	}

	private JSONObject(JsonNode node) { m_Node = node; }

	public string str { get { return m_Node is JsonValue ? m_Node.ToString() : null; } }

	public JSONObject GetField(string name)
	{
		JsonObject o = m_Node as JsonObject;
		return o != null && o.ContainsKey(name) ? new JSONObject(o[name]) : null;
	}
}

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Objects become dictionaries, arrays lists, numbers long or double.</summary>
		public static object Deserialize(string json)
		{
			// A null text throws ArgumentNullException here, which is not caught, whereas MiniJSON
			// returns null.
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) { return Read(doc.RootElement); }
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) { d[p.Name] = Read(p.Value); }
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) { l.Add(Read(x)); }
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
			}
			return null;
		}

		public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
	}
}
