// Stand-in for MiniJson (the JSON decoder shipped with Unity IAP), on System.Text.Json: objects decode to Dictionary<string, object>, arrays to List<object>, numbers to long or double; invalid input to null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class MiniJson
{
	public static object JsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Decode(doc.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Decode(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					dict[p.Name] = Decode(p.Value);
				return dict;
			case JsonValueKind.Array: return e.EnumerateArray().Select(Decode).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
