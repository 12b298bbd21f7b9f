/*
 * Loads the game's localized texts from an XML resource chosen by the current language and answers
 * lookups by key, picking a random variant and its sound file name. UI labels whose text starts
 * with '@' are treated as keys: they are resolved through GetText, and their original key is
 * remembered so RefreshLabelTexts can resolve them again after another language is loaded. Update
 * runs a typewriter effect that reveals one label's text a character at a time, with pause markers
 * and bracketed runs. The static methods all go through the instance set in Awake, so Awake must
 * run before any of them. Editor helpers convert tab-separated CSV sources into the XML files and
 * export the base XML back to CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using System.Text;
using System.Linq;
using UnityEngine;

public class CText : MonoBehaviour
{
	private bool m_TestModeOn;

	/// <summary>
	/// Seconds between revealed characters; SetTypedOutLabel overwrites it and falls back to 0.001
	/// when given zero or a negative delay.
	/// </summary>
	private float m_TypeDelay = 0.001f;

	/// <summary>
	/// Label being typed out; while null, Update does nothing.
	/// </summary>
	private UILabel m_TypedOutLabel;

	private int m_CurrentCharIdx;

	private float m_NextCharTime;

	/// <summary>
	/// Text revealed so far, including characters of a bracketed run that have not yet been pushed
	/// to the label.
	/// </summary>
	private string m_LabelTempText;

	private string m_StringToTypeOut;

	private bool m_FadeTypedOutTextWhenDone;

	private float m_TypingDoneTime;

	private float m_TypedOutTextShowTime;

	/// <summary>
	/// Set from '[' through ']'; inside the run, characters are appended without delay or label
	/// update, so the whole run shows at once when its ']' is reached.
	/// </summary>
	private bool m_TypingFormatActive;

	private XmlReader m_Reader;

	/// <summary>
	/// Maps each label whose '@' key was replaced to that key, so a later refresh can restore and
	/// re-resolve it.
	/// </summary>
	private Dictionary<UILabel, string> m_ReplacedTexts = new Dictionary<UILabel, string>();

	private List<GameTextsStruct> m_GameTexts = new List<GameTextsStruct>();

	/// <summary>
	/// Shared by every static method; set in Awake and cleared by ResetInstance.
	/// </summary>
	private static CText s_Instance;

	private void Awake()
	{
		if (!Debug.isDebugBuild)
		{
			m_TestModeOn = false;
		}
		// Must be set before loading, because InitGameTextsStructSt goes through the instance.
		s_Instance = this;
		// The language is restored from a player-scoped preference, defaulting to ENGLISH, and its
		// file suffix picks the XML to load.
		CLevelInit.SetCurrGameLanguage(CTools.RestoreString("Prefs_Language", "ENGLISH", CPlayerID.GetPlayerName()));
		InitGameTextsStructSt(GetCurrLangSuffix());
	}

	private void Update()
	{
		if (!(m_TypedOutLabel != null))
		{
			return;
		}
		// At most one character is handled per frame, so the typing speed is also bounded by the
		// frame rate.
		if (m_CurrentCharIdx < m_StringToTypeOut.Length)
		{
			if (Time.realtimeSinceStartup > m_NextCharTime)
			{
				m_NextCharTime = Time.realtimeSinceStartup + m_TypeDelay;
				// '#' and '^' are pause markers that are never shown; with a 0.05 s delay, '#'
				// waits 0.05 + 0.25 = 0.3 s and '^' waits 5.05 s.
				switch (m_StringToTypeOut[m_CurrentCharIdx])
				{
				case '#':
					m_NextCharTime += m_TypeDelay * 5f;
					break;
				case '^':
					m_NextCharTime += m_TypeDelay * 100f;
					break;
				default:
					if (m_StringToTypeOut[m_CurrentCharIdx] == '[')
					{
						m_TypingFormatActive = true;
					}
					else if (m_StringToTypeOut[m_CurrentCharIdx] == ']')
					{
						m_TypingFormatActive = false;
					}
					m_LabelTempText += m_StringToTypeOut[m_CurrentCharIdx];
					// Zero makes the next character due on the next frame; a backslash is held
					// back so it appears together with the character after it.
					if (m_TypingFormatActive || m_StringToTypeOut[m_CurrentCharIdx] == '\\')
					{
						m_NextCharTime = 0f;
					}
					else
					{
						m_TypedOutLabel.text = m_LabelTempText;
					}
					break;
				}
				m_CurrentCharIdx++;
			}
		}
		else if (m_FadeTypedOutTextWhenDone)
		{
			// Zero marks that the finish time has not been recorded; the hold then runs on scaled
			// Time.time, while typing uses real time.
			if (m_TypingDoneTime == 0f)
			{
				m_TypingDoneTime = Time.time;
			}
			else if (Time.time - m_TypingDoneTime > m_TypedOutTextShowTime)
			{
				// Fades to transparent white over 2 seconds and releases the label, so a new
				// typewriter can start cleanly.
				TweenColor.Begin(m_TypedOutLabel.gameObject, 2f, new Color(1f, 1f, 1f, 0f));
				m_TypedOutLabel = null;
			}
		}
		else
		{
			m_TypedOutLabel = null;
		}
	}

	/// <summary>
	/// Replaces any current typewriter; the previous label keeps its partial text. The new label is
	/// cleared at once, and characters start appearing on the next Update.
	/// </summary>
	public static void SetTypedOutLabel(UILabel label, string text, bool fade_when_done, float show_time, float typing_delay)
	{
		if (s_Instance.m_TypedOutLabel != null && s_Instance.m_TypedOutLabel != label)
		{
		}
		label.text = string.Empty;
		s_Instance.m_TypedOutLabel = label;
		s_Instance.m_StringToTypeOut = text;
		s_Instance.m_NextCharTime = 0f;
		s_Instance.m_LabelTempText = string.Empty;
		s_Instance.m_CurrentCharIdx = 0;
		s_Instance.m_FadeTypedOutTextWhenDone = fade_when_done;
		s_Instance.m_TypingDoneTime = 0f;
		s_Instance.m_TypedOutTextShowTime = show_time;
		s_Instance.m_TypingFormatActive = false;
		if (typing_delay > 0f)
		{
			s_Instance.m_TypeDelay = typing_delay;
		}
		else
		{
			s_Instance.m_TypeDelay = 0.001f;
		}
	}

	public static string GetText(string text_name)
	{
		string file_name = string.Empty;
		return GetText(text_name, string.Empty, out file_name);
	}

	public static string GetText(string text_name, string character)
	{
		string file_name = string.Empty;
		return GetText(text_name, character, out file_name);
	}

	public static string GetText(string text_name, string character, out string file_name, bool secondTry = false)
	{
		// A leading '@' is dropped so raw label keys can be passed; text_name must not be empty,
		// or indexing it throws.
		if (text_name[0] == '@')
		{
			text_name = text_name.Substring(1, text_name.Length - 1);
		}
		if (!string.IsNullOrEmpty(character))
		{
			// For example "INTRO" with character "X" becomes "INTRO_X".
			text_name = text_name + "_" + character;
		}
		file_name = string.Empty;
		if (s_Instance.m_TestModeOn)
		{
			return "TEST TEXT";
		}
		// On PS3, "_GPVER" is switched to "_GPVER_PS3" only if such an entry exists; elsewhere the
		// name is toggled by gamepad presence, e.g. "HINT_GPVER" becomes "HINT_NOGPVER" without a
		// gamepad.
		if (Application.platform == RuntimePlatform.PS3)
		{
			if (text_name.Contains("_GPVER") && DoesTextExist(text_name.Replace("_GPVER", "_GPVER_PS3")))
			{
				text_name = text_name.Replace("_GPVER", "_GPVER_PS3");
			}
		}
		else if (text_name.Contains("_GPVER") || text_name.Contains("_NOGPVER"))
		{
			if (!CGamepadControls.IsGamepadConnected())
			{
				text_name = text_name.Replace("_GPVER", "_NOGPVER");
			}
			else
			{
				text_name = text_name.Replace("_NOGPVER", "_GPVER");
			}
		}
		// An exact match is tried before a case-insensitive one; the random index picks from
		// parallel text and sound lists, and literal "\n" sequences become real newlines.
		int index = 0;
		foreach (GameTextsStruct mGameText in s_Instance.m_GameTexts)
		{
			if (mGameText.textName == text_name)
			{
				index = UnityEngine.Random.Range(0, mGameText.text.Count);
				file_name = mGameText.soundFileName[index];
				return mGameText.text[index].Replace("\\n", "\n");
			}
		}
		foreach (GameTextsStruct mGameText2 in s_Instance.m_GameTexts)
		{
			if (mGameText2.textName.ToUpper() == text_name.ToUpper())
			{
				index = UnityEngine.Random.Range(0, mGameText2.text.Count);
				file_name = mGameText2.soundFileName[index];
				return mGameText2.text[index].Replace("\\n", "\n");
			}
		}
		// A miss retries once with "_GPVER" appended, which the substitution above may turn into
		// "_NOGPVER"; secondTry stops further recursion and yields a visible not-found message.
		if (!secondTry)
		{
			return GetText(text_name + "_GPVER", string.Empty, out file_name, secondTry: true);
		}
		return "TEXT NOT FOUND, PLEASE REPORT:\n" + text_name + " " + character;
	}

	/// <summary>
	/// Exact, case-sensitive match with no gamepad substitution, unlike GetText.
	/// </summary>
	public static bool DoesTextExist(string text_name)
	{
		foreach (GameTextsStruct mGameText in s_Instance.m_GameTexts)
		{
			if (mGameText.textName == text_name)
			{
				return true;
			}
		}
		return false;
	}

	public static string GetTextSpeaker(string text_name)
	{
		foreach (GameTextsStruct mGameText in s_Instance.m_GameTexts)
		{
			if (mGameText.textName == text_name)
			{
				// Null when the entry has no character attribute; empty when no entry matches.
				return mGameText.character;
			}
		}
		return string.Empty;
	}

	public static void InitGameTextsStructSt(string fileSuffix = "")
	{
		s_Instance.InitGameTextsStruct(fileSuffix);
	}

	/// <summary>
	/// Rebuilds the list from "Texts/AT_STRINGS" plus the suffix, e.g. "_de" gives
	/// "Texts/AT_STRINGS_de".
	/// </summary>
	public void InitGameTextsStruct(string fileSuffix = "")
	{
		string text = string.Empty;
		string text2 = string.Empty;
		if (s_Instance == null)
		{
			Debug.Log("CText:InitGameTextsStruct instance not intialized");
		}
		TextAsset textAsset = (TextAsset)Resources.Load("Texts/AT_STRINGS" + fileSuffix, typeof(TextAsset));
		MemoryStream input = new MemoryStream(textAsset.bytes);
		s_Instance.m_Reader = XmlReader.Create(input);
		m_GameTexts.Clear();
		while (s_Instance.m_Reader.Read())
		{
			// Every named node becomes an entry, including the root and its end tag; nodes without
			// a text attribute get empty lists.
			if (string.IsNullOrEmpty(m_Reader.Name))
			{
				continue;
			}
			// A later node with the same name replaces the earlier one and moves to the end of the
			// list.
			RemoveExistingTextEntry(m_Reader.Name);
			GameTextsStruct item = default(GameTextsStruct);
			item.text = new List<string>();
			item.soundFileName = new List<string>();
			item.textName = m_Reader.Name;
			item.character = m_Reader.GetAttribute("character");
			// Variants come from attributes text, text2 … text14, and reading stops at the first
			// missing one, so a gap ends the list.
			for (int i = 1; i < 15; i++)
			{
				if (i == 1)
				{
					text = m_Reader.GetAttribute("text");
					text2 = m_Reader.GetAttribute("sound_file");
				}
				else
				{
					text = m_Reader.GetAttribute("text" + i);
					text2 = m_Reader.GetAttribute("sound_file" + i);
				}
				if (text != null)
				{
					item.text.Add(text);
					if (string.IsNullOrEmpty(text2))
					{
						if (i > 1)
						{
							// A missing sound file defaults to the key, or to key plus index, e.g.
							// the third variant of "GREET" gives "GREET_3".
							text2 = item.textName + "_" + i;
						}
						else
						{
							text2 = item.textName;
						}
					}
					item.soundFileName.Add(text2);
					continue;
				}
				break;
			}
			m_GameTexts.Add(item);
		}
		m_Reader = null;
		// On computers other than PS3, "_PC" entries override their base entries.
		if (CTools.PlayedOnComputer() && Application.platform != RuntimePlatform.PS3)
		{
			SwitchPlatformBasedTexts();
		}
	}

	private void RemoveExistingTextEntry(string entryName)
	{
		if (string.IsNullOrEmpty(entryName) || !(entryName != "Texts"))
		{
			return;
		}
		foreach (GameTextsStruct mGameText in m_GameTexts)
		{
			if (mGameText.textName == entryName)
			{
				m_GameTexts.Remove(mGameText);
				// Stopping right after Remove keeps the enumerator from advancing over the changed
				// list.
				break;
			}
		}
	}

	/// <summary>
	/// For each entry whose name contains "_PC", base entries named without "_PC" are removed and
	/// the "_PC" entry is re-added under the base name at the end; e.g. "MENU_HINT_PC" replaces
	/// "MENU_HINT".
	/// </summary>
	private void SwitchPlatformBasedTexts()
	{
		List<GameTextsStruct> list = new List<GameTextsStruct>();
		List<GameTextsStruct> list2 = new List<GameTextsStruct>();
		int num = 0;
		string text = "_PC";
		for (int i = 0; i < m_GameTexts.Count; i++)
		{
			if (!m_GameTexts[i].textName.Contains(text))
			{
				continue;
			}
			string text2 = m_GameTexts[i].textName.Replace(text, string.Empty);
			foreach (GameTextsStruct mGameText in m_GameTexts)
			{
				if (mGameText.textName == text2)
				{
					list.Add(mGameText);
				}
			}
			list2.Add(m_GameTexts[i]);
		}
		for (int j = 0; j < list.Count; j++)
		{
			m_GameTexts.Remove(list[j]);
			num++;
		}
		for (int k = 0; k < list2.Count; k++)
		{
			GameTextsStruct item = default(GameTextsStruct);
			item.text = list2[k].text;
			item.textName = list2[k].textName.Replace("_PC", string.Empty);
			item.soundFileName = list2[k].soundFileName;
			item.character = list2[k].character;
			m_GameTexts.Remove(list2[k]);
			m_GameTexts.Add(item);
		}
	}

	/// <summary>
	/// Active labels still showing '@' keys are resolved first; then every stored label gets its
	/// key back and is resolved again, so labels translated earlier pick up the newly loaded
	/// language.
	/// </summary>
	public static void RefreshLabelTexts()
	{
		UILabel[] array = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)) as UILabel[];
		UILabel[] array2 = array;
		foreach (UILabel label in array2)
		{
			RefreshLabelText(label);
		}
		foreach (KeyValuePair<UILabel, string> mReplacedText in s_Instance.m_ReplacedTexts)
		{
			mReplacedText.Key.text = mReplacedText.Value;
			RefreshLabelText(mReplacedText.Key);
		}
	}

	public static void RefreshLabelText(UILabel label)
	{
		if (label.text.Length > 0 && label.text[0] == '@')
		{
			// Stored before replacement so the key, not the translation, is remembered; the first
			// stored key for a label is kept.
			StoreLabel(label);
			if (label.text.Contains("EQUIP_SCREEN_CONTROL_HINT"))
			{
				label.text = label.text;
			}
			label.text = GetText(label.text.Substring(1));
			FixTextOverflow(label);
		}
	}

	public static void StoreLabel(UILabel label)
	{
		if (!s_Instance.m_ReplacedTexts.ContainsKey(label))
		{
			s_Instance.m_ReplacedTexts.Add(label, label.text);
		}
	}

	public static void FixTextOverflow(UILabel label)
	{
	}

	public static string RefreshString(string txt)
	{
		if (txt.Length > 0 && txt[0] == '@')
		{
			return GetText(txt.Substring(1));
		}
		return txt;
	}

	/// <summary>
	/// Until a new Awake runs, the static lookups cannot work; IsInited reports this state.
	/// </summary>
	public static void ResetInstance()
	{
		s_Instance = null;
	}

	public static bool IsInited()
	{
		return s_Instance != null;
	}

	/// <summary>
	/// Passes 0 to 6 map to the same suffixes as GetCurrLangSuffix; each CSV is skipped past its
	/// header row and written to at_strings plus the suffix as an .xml file in the working
	/// directory, as big-endian UTF-16. A missing CSV is logged and skipped.
	/// </summary>
	public static void ImportCSVtoXML()
	{
		string text = string.Empty;
		int num = 0;
		string text2 = ";";
		Debug.ClearDeveloperConsole();
		while (true)
		{
			text2 = "\t";
			switch (num)
			{
			case 0:
				text = string.Empty;
				break;
			case 1:
				text = "_cze";
				text2 = "\t";
				break;
			case 2:
				text = "_de";
				break;
			case 3:
				text = "_fr";
				break;
			case 4:
				text = "_it";
				break;
			case 5:
				text = "_ru";
				break;
			case 6:
				text = "_spa";
				break;
			default:
				UnityEngine.Debug.Log("AT Strings imported and saved");
				return;
			}
			if (!File.Exists("ASSETS/RESOURCES/TEXTS/CSV_SOURCES/at_texts" + text + ".csv"))
			{
				UnityEngine.Debug.LogError("Can't locate ASSETS/RESOURCES/CSV_SOURCES/at_texts" + text + ".csv");
				num++;
				continue;
			}
			UnityEngine.Debug.Log("Processing:" + text);
			StreamReader streamReader = File.OpenText("ASSETS/RESOURCES/TEXTS/CSV_SOURCES/at_texts" + text + ".csv");
			StreamWriter streamWriter = new StreamWriter("at_strings" + text + ".xml", append: false, Encoding.BigEndianUnicode);
			streamWriter.WriteLine("<Texts>");
			// Rows are split on '\n' only, so a trailing '\r' can stay in the last cell; lone "\r"
			// cells are cleared below.
			string[] array = streamReader.ReadToEnd().Split("\n"[0]);
			for (int i = 1; i < array.Length; i++)
			{
				string[] array2 = array[i].Split(text2[0]);
				string text3 = array2[0];
				if (string.IsNullOrEmpty(text3))
				{
					continue;
				}
				string text4 = array2[1];
				string empty3 = string.Empty;
				string text5 = string.Empty;
				string empty4 = string.Empty;
				if (array2.Length > 2)
				{
					empty3 = array2[2];
				}
				if (array2.Length > 3)
				{
					text5 = array2[3];
				}
				// When the third column holds one of the four listed speaker names, it is moved
				// into the character column.
				if (empty3 == "Ian" || empty3 == "Marco" || empty3 == "Derek" || empty3 == "Stan")
				{
					text5 = empty3;
					empty3 = string.Empty;
				}
				if (text5 == "\r")
				{
					text5 = string.Empty;
				}
				if (empty3 == "\r")
				{
					empty3 = string.Empty;
				}
				// Values are escaped for XML attributes, but the first column is used unchanged as
				// the element name and must be a valid XML name.
				empty4 = "<" + text3 + " text=\"" + SecurityElement.Escape(text4) + "\" character=\"" + SecurityElement.Escape(text5) + "\" comment=\"\" />";
				streamWriter.WriteLine(empty4);
			}
			streamWriter.WriteLine("</Texts>");
			streamWriter.Close();
			num++;
		}
	}

	/// <summary>
	/// Reads only the base resource and writes semicolon-separated rows for nodes with a non-empty
	/// text attribute; only the first variant is exported.
	/// </summary>
	public static void ExportAllTextsToCSV()
	{
		TextAsset textAsset = (TextAsset)Resources.Load("Texts/AT_STRINGS", typeof(TextAsset));
		if (textAsset == null)
		{
			UnityEngine.Debug.LogError("Can't locate RESOURCES/AT_STRINGS.XML");
			return;
		}
		MemoryStream input = new MemoryStream(textAsset.bytes);
		XmlTextReader xmlTextReader = new XmlTextReader(input);
		StreamWriter streamWriter = File.CreateText("ASSETS/AT_TEXTS_UTF8.CSV");
		streamWriter.WriteLine("TEXT ID;TEXT STRING;SAID BY CHAR;COMMENT");
		while (xmlTextReader.Read())
		{
			string name = xmlTextReader.Name;
			string attribute = xmlTextReader.GetAttribute("text");
			string attribute2 = xmlTextReader.GetAttribute("character");
			string attribute3 = xmlTextReader.GetAttribute("comment");
			if (!string.IsNullOrEmpty(attribute))
			{
				streamWriter.WriteLine(name + ";" + attribute + ";" + attribute2 + ";" + attribute3);
			}
		}
		xmlTextReader.Close();
		xmlTextReader = null;
		streamWriter.Close();
		UnityEngine.Debug.Log("All AT texts exported to ASSETS/AT_TEXTS.CSV");
	}

	public static void GetAllLabels()
	{
		// FindObjectsOfTypeAll also returns inactive labels and loaded assets, unlike
		// RefreshLabelTexts.
		UILabel[] array = Resources.FindObjectsOfTypeAll(typeof(UILabel)) as UILabel[];
		for (int i = 0; i < array.Length; i++)
		{
			string empty = string.Empty;
			int result = 0;
			bool flag = int.TryParse(array[i].text, out result);
			if (string.IsNullOrEmpty(array[i].text) || !(array[i].text != "TEST TEXT") || flag || array[i].text.ToUpper().Contains("DEBUG"))
			{
				continue;
			}
			// Labels containing '@' whose lookup gives non-empty text are skipped; the rest are
			// logged with their full hierarchy path.
			if (array[i].text.Contains("@"))
			{
				string text = GetText(array[i].text);
				if (!string.IsNullOrEmpty(text))
				{
					continue;
				}
			}
			empty = array[i].name;
			for (Transform transform = array[i].transform.parent; transform; transform = transform.parent)
			{
				empty = transform.gameObject.name + "/" + empty;
			}
			UnityEngine.Debug.Log("UILabel #" + i + "/" + array.Length + " : " + empty + " (" + array[i].text + ")");
		}
	}

	/// <summary>
	/// English and unknown languages use the unsuffixed base file; the suffixes must match those
	/// written by ImportCSVtoXML.
	/// </summary>
	public static string GetCurrLangSuffix()
	{
		switch (CLevelInit.GameCurrGameLanguage())
		{
		case EGameLanguage.CZECH:
			return "_cze";
		case EGameLanguage.ENGLISH:
			return string.Empty;
		case EGameLanguage.FRENCH:
			return "_fr";
		case EGameLanguage.GERMAN:
			return "_de";
		case EGameLanguage.ITALIAN:
			return "_it";
		case EGameLanguage.RUSSIAN:
			return "_ru";
		case EGameLanguage.SPANISH:
			return "_spa";
		default:
			return string.Empty;
		}
	}
}
