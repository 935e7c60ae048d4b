// Stand-in for the MiniJSON plug-in: Json.Deserialize hands on to Newtonsoft.Json and returns the same
// shapes (Dictionary<string, object>, List<object>, string, long, double, bool, null).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize (string json)
		{
			if (json == null) return null;
			try {
				return Convert (JToken.Parse (json));
			} catch (Newtonsoft.Json.JsonException) {
				return null;
			}
		}

		static object Convert (JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				return ((JObject)token).Properties ().ToDictionary (p => p.Name, p => Convert (p.Value));
			case JTokenType.Array:
				return token.Select (Convert).ToList ();
			case JTokenType.Integer:
				return token.Value<long> ();
			case JTokenType.Float:
				return token.Value<double> ();
			case JTokenType.Boolean:
				return token.Value<bool> ();
			case JTokenType.Null:
				return null;
			default:
				return token.ToString ();
			}
		}
	}
}
