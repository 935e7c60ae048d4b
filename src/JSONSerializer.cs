using System;
using System.Collections.Generic;
using System.Text;

public class JSONSerializer
{
    /// <summary>
    /// Specifies whether the content of this class is an array, a dictionary, or a primitive
    /// </summary>
    public enum JSONNodeType
    {
        Array,
        Dictionary,
        Float,
        Int,
        String,
        Bool
    }

    /// <summary>
    /// Parse a JSON file into a JSON serialized object. At the top layer, this is a dictionary representing the whole content
    /// of the JSON file.
    /// </summary>
    /// <param name="json">String containing JSON data to be parsed</param>
    /// <returns>Serialized JSON object</returns>
    public static JSONNode ParseJSON(string json)
    {
        JSONNodeType currentNodeType = JSONNodeType.Array;

        JSONNode jsonNode = new JSONNode(JSONNodeType.Array, new JSONNode[0]);
        Dictionary<string, JSONNode> keyValue = new Dictionary<string, JSONNode>();

        if (json == string.Empty)
        {
            return jsonNode;
        }

        int index = 0;
        if (json[index] == '[')
        {
            JSONNode[] jsonArray = ParseArray(json, ref index);
            jsonNode = new JSONNode(JSONNodeType.Array, jsonArray);
        }
        else if (json[index] == '{')
        {
            currentNodeType = JSONNodeType.Dictionary;
            for (; index < json.Length; ++index)
            {
                if (index + 1 < json.Length && json[index + 1] == '\"')
                {
                    Dictionary<string, JSONNode> parsedKeyValue = ParseKeyValue(json, ref index);
                    foreach (KeyValuePair<string, JSONNode> kvp in parsedKeyValue)
                    {
                        keyValue.Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        if (currentNodeType == JSONNodeType.Dictionary)
        {
            jsonNode = new JSONNode(JSONNodeType.Dictionary, keyValue);
        }

        return jsonNode;
    }

    /// <summary>
    /// Parse JSON array into JSON node
    /// </summary>
    /// <param name="json">String containing JSON data to be parsed</param>
    /// <param name="index">Index position of parsing cursor (ref keyword passes the original index for position tracking)</param>
    /// <returns>Serialized JSON array as an array of JSONNodes</returns>
    private static JSONNode[] ParseArray(string json, ref int index)
    {
        List<JSONNode> serializedArray = new List<JSONNode>();
        ++index;
        while (index < json.Length)
        {
            JSONNode tempNode = null;

            if (json[index] == '[') // nested array
            {
                tempNode = new JSONNode(JSONNodeType.Array, ParseArray(json, ref index));
                ++index;
            }
            else if (json[index] == '{') // nested dictionary
            {
                tempNode = new JSONNode(JSONNodeType.Dictionary, ParseKeyValue(json, ref index));
            }
            else // parse value
            {
                --index;
                tempNode = ParseValueObject(json, ref index);
            }

            if (tempNode != null)
            {
                serializedArray.Add(tempNode);
            }

            // exit condition
            if (json[index] == ']')
            {
                break;
            }

            ++index;
        }

        return serializedArray.ToArray();
    }

    /// <summary>
    /// Parse JSON key value pair into a dictionary of string keys and JSON nodes
    /// </summary>
    /// <param name="json">String containing JSON data to be parsed</param>
    /// <param name="index">Index position of parsing cursor (ref keyword passes the original index for position tracking)</param>
    /// <returns>Dictionary of string keys and serialized JSON node values</returns>
    private static Dictionary<string, JSONNode> ParseKeyValue(string json, ref int index)
    {
        Dictionary<string, JSONNode> returnDict = new Dictionary<string, JSONNode>();
        string keyString = string.Empty;

        ++index;
        while (index < json.Length)
        {
            // key string or a nested dictionary
            if (json[index] == '\"')
            {
                keyString = ParseKeyString(json, ref index);
            }
            else if (json[index] == ':')
            {
                JSONNode tempVal = ParseValueObject(json, ref index);
                returnDict.Add(keyString, tempVal);

                // exit condition
                if (json[index] == '}')
                {
                    break;
                }
            }

            ++index;
        }

        return returnDict;
    }

    /// <summary>
    /// Parse JSON "key" into string
    /// </summary>
    /// <param name="json">String containing JSON data to be parsed</param>
    /// <param name="index">Index position of parsing cursor (ref keyword passes the original index for position tracking)</param>
    /// <returns>String parsed from a "key" in json</returns>
    private static string ParseKeyString(string json, ref int index)
    {
        StringBuilder keyStringValue = new StringBuilder();
        ++index;
        while (index < json.Length)
        {
            // end of string
            if (json[index] == '\"')
            {
                break;
            }
            else
            {
                keyStringValue.Append(json[index]);
            }

            ++index;
        }

        return keyStringValue.ToString();
    }

    /// <summary>
    /// Parse JSON value into a JSON node
    /// </summary>
    /// <param name="json">String containing JSON data to be parsed</param>
    /// <param name="index">Index position of parsing cursor (ref keyword passes the original index for position tracking)</param>
    /// <returns>Serialized JSON node</returns>
    private static JSONNode ParseValueObject(string json, ref int index)
    {
        JSONNode jsonNodeValue = null;
        bool hasString = false;
        StringBuilder valueString = new StringBuilder();

        ++index;
        while (index < json.Length)
        {
            // dealing with a string; an escaped character is taken as it is
            if (hasString && json[index] == '\\')
            {
                valueString.Append(json[index++]);
            }
            else if (json[index] == '\"')
            {
                hasString = (hasString == true) ? false : true;
            }

            // nested array
            if (!hasString && json[index] == '[')
            {
                int tempIndex = index + 1;
                while(json[tempIndex] == ' ' || json[tempIndex] == '\n'  || json[tempIndex] == '\r')
                {
                    ++tempIndex;
                }

                if (json[tempIndex] == ']')
                {
                    jsonNodeValue = new JSONNode(JSONNodeType.Array, new JSONNode[0]);
                    index = tempIndex;
                }
                else
                {
                    jsonNodeValue = new JSONNode(JSONNodeType.Array, ParseArray(json, ref index));
                }
            }
            // nested dictionary
            else if (!hasString && json[index] == '{')
            {
                int tempIndex = index + 1;
                while (json[tempIndex] == ' ' || json[tempIndex] == '\n' || json[tempIndex] == '\r')
                {
                    ++tempIndex;
                }

                if (json[tempIndex] == '}')
                {
                    jsonNodeValue = new JSONNode(JSONNodeType.Dictionary, new Dictionary<string, JSONNode>());
                    index = tempIndex;
                }
                else
                {
                    jsonNodeValue = new JSONNode(JSONNodeType.Dictionary, ParseKeyValue(json, ref index));
                }
            }
            // end of primitive value (ie, hit a non-string character)
            else if (hasString == false && (json[index] == ',' || json[index] == ']' || json[index] == '}'))
            {
                string jsonPrimitiveString = valueString.ToString().Trim();

                // if string is a string, store it
                if (jsonPrimitiveString.StartsWith("\"", StringComparison.Ordinal) && jsonPrimitiveString.EndsWith("\"", StringComparison.Ordinal))
                {
                    jsonNodeValue = new JSONNode(JSONNodeType.String, System.Text.RegularExpressions.Regex.Unescape(jsonPrimitiveString.Substring(1, jsonPrimitiveString.Length - 2)));
                }
                else
                {
                    int intValue = 0;
                    float floatValue = 0f;
                    bool boolValue = false;
                    if (Int32.TryParse(jsonPrimitiveString, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue))
                    {
                        jsonNodeValue = new JSONNode(JSONNodeType.Int, intValue);
                    }
                    else if (float.TryParse(jsonPrimitiveString, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out floatValue))
                    {
                        jsonNodeValue = new JSONNode(JSONNodeType.Float, floatValue);
                    }
                    else if (bool.TryParse(jsonPrimitiveString, out boolValue))
                    {
                        jsonNodeValue = new JSONNode(JSONNodeType.Bool, boolValue);
                    }
                    else if (jsonPrimitiveString == "null")
                    {
                        jsonNodeValue = new JSONNode(JSONNodeType.String, string.Empty);
                    }
                }

                break;
            }

            // add character to value string
            valueString.Append(json[index]);

            ++index;
        }

        return jsonNodeValue;
    }

    /// <summary>
    /// Create a JSON node representation of a list of objects
    /// </summary>
    /// <param name="list">List of objects</param>
    /// <returns>JSONNode</returns>
    public static JSONNode ConvertListToJSONNode(List<object> list)
    {
        JSONNode listJsonNode = new JSONNode(JSONNodeType.Array, string.Empty);
        List<JSONNode> jsonNodeValues = new List<JSONNode>();

        foreach (object value in list)
        {
            if (value?.GetType() == typeof(Dictionary<string, object>))
            {
                JSONNode dictJsonNode = ConvertDictionaryToJSONNode(value as Dictionary<string, object>);
                jsonNodeValues.Add(dictJsonNode);
            }
            else if (value?.GetType() == typeof(List<object>))
            {
                JSONNode listJsonValue = ConvertListToJSONNode(value as List<object>);
                jsonNodeValues.Add(listJsonValue);
            }
            else
            {
                JSONNode jsonValue = ConvertValue(value);
                jsonNodeValues.Add(jsonValue);
            }
        }
        listJsonNode.SetValue(jsonNodeValues.ToArray());

        return listJsonNode;
    }

    /// <summary>
    /// Create a JSON node representation of a dictionary
    /// </summary>
    /// <param name="dict">Dictionary of objects</param>
    /// <returns>JSONNode</returns>
    public static JSONNode ConvertDictionaryToJSONNode(Dictionary<string, object> dict)
    {
        JSONNode dictJsonNode = new JSONNode(JSONNodeType.Dictionary, string.Empty);
        Dictionary<string, JSONNode> jsonNodeValues = new Dictionary<string, JSONNode>();

        foreach (KeyValuePair<string, object> kvp in dict)
        {
            if (kvp.Value?.GetType() == typeof(Dictionary<string, object>))
            {
                JSONNode dictJsonValue = ConvertDictionaryToJSONNode(kvp.Value as Dictionary<string, object>);
                jsonNodeValues.Add(kvp.Key, dictJsonValue);
            }
            else if (kvp.Value?.GetType() == typeof(List<object>))
            {
                JSONNode listJsonValue = ConvertListToJSONNode(kvp.Value as List<object>);
                jsonNodeValues.Add(kvp.Key, listJsonValue);
            }
            else
            {
                JSONNode jsonValue = ConvertValue(kvp.Value);
                jsonNodeValues.Add(kvp.Key, jsonValue);
            }
        }
        dictJsonNode.SetValue(jsonNodeValues);

        return dictJsonNode;
    }

    /// <summary>
    /// Create a JSON node representation of a primitive value
    /// </summary>
    /// <param name="valueObject">Any value</param>
    /// <returns>JSONNode</returns>
    private static JSONNode ConvertValue(System.Object valueObject)
    {
        JSONNode convertedNode = null;

        if (valueObject == null)
        {
            convertedNode = new JSONNode(JSONNodeType.String, string.Empty);
        }
        else if (valueObject.GetType() == typeof(string))
        {
            convertedNode = new JSONNode(JSONNodeType.String, valueObject);
        }
        else
        {
            int intValue = 0;
            float floatValue = 0f;
            bool boolValue = false;
            if (Int32.TryParse(valueObject.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue))
            {
                convertedNode = new JSONNode(JSONNodeType.Int, intValue);
            }
            else if (float.TryParse(Convert.ToString(valueObject, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out floatValue))
            {
                convertedNode = new JSONNode(JSONNodeType.Float, floatValue);
            }
            else if (bool.TryParse(valueObject.ToString(), out boolValue))
            {
                convertedNode = new JSONNode(JSONNodeType.Bool, boolValue);
            }
        }

        return convertedNode;
    }

    // method converts a json node to a string. turning pretty print 'on' keeps the line breaks
    public static string JSONNodeToString(JSONNode jsonNode, bool prettyPrint = false)
    {
        int i = 0;
        StringBuilder jsonOutput = new StringBuilder();
        switch(jsonNode.Type)
        {
            case JSONNodeType.String:
                jsonOutput.Append('\"' + jsonNode.GetString().Replace("\\", "\\\\").Replace("\"", "\\\"") + '\"');
                jsonOutput.AppendLine(string.Empty);
            break;
            case JSONNodeType.Int:
                jsonOutput.Append(jsonNode.GetInt());
                jsonOutput.AppendLine(string.Empty);
            break;
            case JSONNodeType.Float:
                jsonOutput.Append(jsonNode.GetFloat().ToString(System.Globalization.CultureInfo.InvariantCulture));
                jsonOutput.AppendLine(string.Empty);
                break;
            case JSONNodeType.Array:
                jsonOutput.AppendLine("[");
                foreach(JSONNode node in jsonNode.GetArray())
                {
                    jsonOutput.AppendLine(JSONNodeToString(node, prettyPrint));
                    if(i < jsonNode.GetArray().Length - 1)
                    {
                        jsonOutput.Append(",");
                    }
                    ++i;
                }
                jsonOutput.AppendLine("]");
            break;
            case JSONNodeType.Dictionary:
                jsonOutput.AppendLine("{");
                foreach(KeyValuePair<string, JSONNode> kvp in jsonNode.GetDictionary())
                {
                    if(kvp.Value.Type == JSONNodeType.Array || kvp.Value.Type == JSONNodeType.Dictionary)
                    {
                        jsonOutput.AppendLine('\"' + kvp.Key + "\" : ");
                    }
                    else
                    {
                        jsonOutput.Append('\"' + kvp.Key + "\" : ");
                    }
                    jsonOutput.Append(JSONNodeToString(kvp.Value, prettyPrint));
                    if(i < jsonNode.GetDictionary().Count - 1)
                    {
                        jsonOutput.Append(",");
                    }
                    ++i;
                }
                jsonOutput.AppendLine("}");
            break;
            case JSONNodeType.Bool:
                jsonOutput.Append(jsonNode.GetBool() ? "true" : "false");
                jsonOutput.AppendLine(string.Empty);
            break;
        }
        
        string outputString = jsonOutput.ToString();
        if(!prettyPrint)
        {
            outputString = outputString.Replace(System.Environment.NewLine, string.Empty);
        }
        return outputString;
    }
}
