// Stand-in for the JSON helper that the settings code calls: decodes with System.Text.Json into
// Hashtable objects, ArrayList arrays, double numbers, strings, bools and null.
using System.Collections;
using System.Linq;
using System.Text.Json;

namespace OldPrime31
{
	public static class Json
	{
		public static object jsonDecode (string json)
		{
			using (JsonDocument doc = JsonDocument.Parse (json)) return Convert (doc.RootElement);
		}

		static object Convert (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var table = new Hashtable ();
				foreach (JsonProperty p in e.EnumerateObject ()) table[p.Name] = Convert (p.Value);
				return table;
			case JsonValueKind.Array: return new ArrayList (e.EnumerateArray ().Select (Convert).ToList ());
			case JsonValueKind.Number: return e.GetDouble ();
			case JsonValueKind.String: return e.GetString ();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
