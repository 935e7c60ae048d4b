/*
 * Wraps one parsed JSON value together with its node type and converts it on demand to an array,
 * dictionary, number, string, byte array, boolean or Vector2. Most getters accept either a string
 * or an already typed value. Several return 0, false or an empty result instead of throwing when
 * conversion fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class JSONNode
{
	private JSONSerializer.JSONNodeType type;
	private object jsonValue;	
	
	public JSONNode(JSONSerializer.JSONNodeType type, object jsonValue)
	{
		this.type = type;
		this.jsonValue = jsonValue;		
	}
	
	public JSONSerializer.JSONNodeType Type
	{
		get { return type; }
	}
	
	public void SetValue(object value)
	{
		jsonValue = value;
	}
	
	public JSONNode[] GetArray()
	{
		// Direct cast: throws InvalidCastException when the value is not a JSONNode array.
		return (JSONNode[])jsonValue;
	}
	
	public Dictionary<string, JSONNode> GetDictionary()
	{

		if(jsonValue is Dictionary<string, JSONNode>)
			return (Dictionary<string, JSONNode>)jsonValue;

		// Never null, so callers can index the result after a ContainsKey check.
		return new Dictionary<string, JSONNode>();
	}

	public float GetFloat()
	{
		if(jsonValue as string != null)
		{
			float f = 0f;
			// Parses in the invariant culture and allows thousands separators, so "1,234.5" gives
			// 1234.5. Unparsable text gives 0.
			Single.TryParse(jsonValue.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f);
			return f;
		}

		// Only a boxed float is checked for NaN or infinity; other numeric types go straight to
		// Convert.
		if(jsonValue as float? != null) {
			if(float.IsNaN((float)jsonValue) || float.IsInfinity((float)jsonValue)) {
				return 0;
			}
		}

		return System.Convert.ToSingle(jsonValue, CultureInfo.InvariantCulture);
	}
	
	
	public int GetInt()
	{
		if(jsonValue as string != null)
		{
			int i = 0;
			// Integer style only, so "12.5" fails to parse and returns 0.
			Int32.TryParse(jsonValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
			return i;
		}

		try
		{
			// A double is rounded to the nearest even number, so 2.5 gives 2. Failed conversions
			// are logged and give 0.
			return System.Convert.ToInt32(jsonValue, CultureInfo.InvariantCulture);
		}
		catch (Exception exc)
		{
			UnityEngine.Debug.Log(exc.Message);
			return 0;
		}
	}

	public UnityEngine.Vector2 GetVector2()
	{
		UnityEngine.Vector2 vec2 = UnityEngine.Vector2.zero;

		Dictionary<string, JSONNode> dict = GetDictionary();
		if(dict != null)
		{
			if(dict.ContainsKey("X")) {
				vec2.x = dict["X"].GetFloat();
			}
			if(dict.ContainsKey("Y")) {
				vec2.y = dict["Y"].GetFloat();
			}
		}
		return vec2;
	}

	public string GetString()
	{
		return jsonValue.ToString();
	}
	
	public byte[] GetBase64()
	{
		string s = jsonValue.ToString();
		// One leading backslash is dropped before decoding.
		if (s.Length > 0 && s[0].Equals('\\')) {
			s = s.Substring(1);
		}

		byte[] b;
		try {
			b = Convert.FromBase64String(s);
		}
		catch (Exception exc)
		{
			b = new byte[] {};
			UnityEngine.Debug.LogError("Cannot parse: " + s + " to base64. Exception message: " + exc.Message);
		}
		return b;
	}
	
	public bool GetBool()
	{
		if(jsonValue as string != null)
		{
			bool b = false;
			// Accepts "true" or "false" in any letter case; anything else, such as "1", gives
			// false.
			Boolean.TryParse(jsonValue.ToString(), out b);
			return b;
		}

		return Convert.ToBoolean(jsonValue);
	}
	
	public object GetObjectValue()
	{
		return jsonValue;
	}
	
	public override string ToString()
	{
		return jsonValue + " [" + Type + "]";
	}
}
