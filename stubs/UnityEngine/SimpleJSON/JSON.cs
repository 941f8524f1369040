// Stand-in for SimpleJSON's JSON.Parse: reads JSON text (through System.Text.Json) into JSONNode trees.
// Empty text gives null.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
			{
				return Convert(doc.RootElement);
			}
		}

		static JSONNode Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, Convert(p.Value));
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item));
					return arr;
				case JsonValueKind.String: return new JSONString(e.GetString());
				// Numbers keep the text they were written with here, while SimpleJSON's own
				// JSONNumber holds a double.
				case JsonValueKind.Number: return new JSONNumber(e.GetRawText());
				case JsonValueKind.True: return new JSONBool(true);
				case JsonValueKind.False: return new JSONBool(false);
				default: return new JSONNull();
			}
		}
	}
}
