/*
 * Keeps the flags in one static dictionary; a name never set reads false, and null or empty names
 * are ignored when setting and read as false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Named boolean flags of the mission scripting; stored in the save as "Cond_<name>" elements.
public class CConditions
{
	public const string c_SavePrefix = "Cond_";

	private static Dictionary<string, bool> s_Conditions = new Dictionary<string, bool>();

	//--------------------------------------------------------------
	public static void Set(string name, bool state)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		s_Conditions[name] = state;
	}
	//--------------------------------------------------------------
	public static bool IsTrue(string name)
	{
		bool state;
		return !string.IsNullOrEmpty(name) && s_Conditions.TryGetValue(name, out state) && state;
	}
	//--------------------------------------------------------------
	public static void Clear()
	{
		s_Conditions.Clear();
	}
	//--------------------------------------------------------------
	public static Dictionary<string, bool> GetAll()
	{
		// Returns the live dictionary, so changes made to it change the flags.
		return s_Conditions;
	}
	//--------------------------------------------------------------
	// element name "Cond_<name>" (XML-encoded name), value "true"/"false"
	public static void RestoreCondFromString(string elementName, string value)
	{
		// The prefix is stripped only when present; only the exact value "true" sets the flag, and
		// anything else, "True" included, sets it false.
		string name = elementName.StartsWith(c_SavePrefix) ? elementName.Substring(c_SavePrefix.Length) : elementName;
		Set(XmlConvert.DecodeName(name), value == "true");
	}
}
