// Stand-in for MiniJSON: Serialize and Deserialize with Dictionary<string, object>, List<object>, long, double,
// string, bool and null, handing the parsing and writing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Returns null on bad text.</summary>
		public static object Deserialize(string json)
		{
			try
			{
				using(JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch(JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch(e.ValueKind)
			{
				case JsonValueKind.Object:
					return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj);
		}
	}
}
