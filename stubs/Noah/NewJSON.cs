// Stand-in for the ad SDK's (Noah) JSON decoder, NewJSON.JsonDecode, which NoahHandler applies to each event.
// The parsing is LitJson's (JsonReader); this file only builds the SDK's shapes from its tokens.
using System.Collections;
using LitJson;

namespace NoahUnity
{
	public static class NewJSON
	{
		/// <summary>Decodes one JSON text into Hashtable (object), ArrayList (array), string, int, long or double
		/// (number), bool or null. Text that is not JSON gives null.</summary>
		public static object JsonDecode(string json)
		{
			if (json == null) return null;
			try
			{
				// LitJson reads only an object or an array at the top, so the text is read as the one element of
				// an array; a bare number, string, true, false or null decodes too.
				JsonReader reader = new JsonReader("[" + json + "]");
				reader.AllowComments = false;
				reader.AllowSingleQuotedStrings = false;
				if (!reader.Read() || reader.Token != JsonToken.ArrayStart || !reader.Read() || reader.Token == JsonToken.ArrayEnd) return null;
				object value = ReadValue(reader);
				// Exactly one value, and nothing after it.
				if (!reader.Read() || reader.Token != JsonToken.ArrayEnd || reader.Read()) return null;
				return value;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		// Reads the value whose first token is the current one; ends on its last token.
		static object ReadValue(JsonReader reader)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
					Hashtable table = new Hashtable();
					while (Next(reader) != JsonToken.ObjectEnd)
					{
						string key = (string)reader.Value;
						Next(reader);
						table[key] = ReadValue(reader);
					}
					return table;
				case JsonToken.ArrayStart:
					ArrayList list = new ArrayList();
					while (Next(reader) != JsonToken.ArrayEnd) list.Add(ReadValue(reader));
					return list;
				case JsonToken.Null:
					return null;
				default:
					return reader.Value;	// string, int, long, double or bool
			}
		}

		static JsonToken Next(JsonReader reader)
		{
			if (!reader.Read()) throw new JsonException("Unexpected end of JSON text");
			return reader.Token;
		}
	}
}
