// The string table (CText): what every screen shows comes from Texts/AT_STRINGS.xml.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StringTableTests
{
	[Fact]
	public void LoadingScreenShowsItsTextsFromTheStringTable()
	{
		TestGame.Player();
		for (int i = 0; i < 300 && Application.loadedLevelName == "Scene_Loader"; ++i)
		{
			Engine.Frame();
		}
		List<string> screen = Program.Show();
		Assert.Contains("  GUILoader/Camera/Panel/LoadingText: LOADING...", screen);
		Assert.Contains(screen, line => line.StartsWith("  GUILoader/Camera/Panel/TriviaText: TIP: ") && line.Length > 45 && !line.Contains("TEXT NOT FOUND"));
	}

	// on a computer the "_PC" entry replaces its touch twin; lookups fall back to any case; a missing key is reported
	[Fact]
	public void ComputerTextsReplaceTouchTextsAndMissingKeysAreReported()
	{
		string table = Path.Combine(Path.GetTempPath(), "tactics-texts-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(table, "Texts"));
		File.WriteAllText(Path.Combine(table, "Texts", "AT_STRINGS.xml"),
			"<Texts>\n<HINT_MOVE text=\"Tap the ground\" character=\"\" />\n<HINT_MOVE_PC text=\"Click the ground\" character=\"\" />\n" +
			"<GREETING text=\"Hello\" character=\"\" />\n<GREETING_IAN text=\"Hi, I'm Ian\" character=\"Ian\" />\n</Texts>\n");
		TestGame.Scene("Scene_Loader", () => new GameObject("GUILoader").AddComponent<CText>(), table);

		Assert.Equal("Click the ground", CText.GetText("HINT_MOVE"));
		Assert.Equal("Click the ground", CText.GetText("@hint_move"));
		Assert.Equal("Hi, I'm Ian", CText.GetText("GREETING", "IAN"));
		Assert.StartsWith("TEXT NOT FOUND, PLEASE REPORT:\nNO_SUCH_KEY", CText.GetText("NO_SUCH_KEY"));
	}

	// the CSV import writes the table that the game loads; quotes, ampersands and brackets in a text stay as written
	[Fact]
	public void ImportedCSVTextsLoadAsWritten()
	{
		string table = Path.Combine(Path.GetTempPath(), "tactics-texts-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(table, "ASSETS/RESOURCES/TEXTS/CSV_SOURCES"));
		Directory.CreateDirectory(Path.Combine(table, "Texts"));
		File.WriteAllText(Path.Combine(table, "ASSETS/RESOURCES/TEXTS/CSV_SOURCES/at_texts.csv"),
			"TEXT ID\tTEXT STRING\tSAID BY CHAR\tCOMMENT\nGREETING\tSay \"hi\" & <wave>\tIan\n");
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(table);
		try
		{
			CText.ImportCSVtoXML();
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}
		File.Move(Path.Combine(table, "at_strings.xml"), Path.Combine(table, "Texts", "AT_STRINGS.xml"));
		TestGame.Scene("Scene_Loader", () => new GameObject("GUILoader").AddComponent<CText>(), table);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Say \"hi\" & <wave>", CText.GetText("GREETING"));
	}
}
