using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LanguageTests : GameTest
{
	static LocalizeMe texts;

	// A menu scene: Main with the table, and texts that LocalizeMe fills (the last one is left unlocalized).
	static void Menu()
	{
		LevelScene.Obj("Main").AddComponent<Main>();
		texts = LevelScene.Obj("Texts").AddComponent<LocalizeMe>();
		texts.lines = new[]
		{
			new LocalizeLine { text = LevelScene.Child<Text>("Title", texts.transform), index = 1, upper = true },
			new LocalizeLine { text = LevelScene.Child<Text>("Tip", texts.transform), index = 33, lineBreaks = true },
			new LocalizeLine { text = LevelScene.Child<Text>("Logo", texts.transform) },
		};
		texts.lines[2].text.text = "logo";
	}

	[Fact]
	public void TextsFollowTheLanguageSetting()
	{
		SceneManager.AddScene(1, "Menu", Menu);
		Load(1);
		Assert.Equal("LEADERBOARDS", texts.lines[0].text.text);
		Assert.Equal("Jump off walls to climb higher" + Environment.NewLine + "R - restart the level", texts.lines[1].text.text);
		Assert.Equal("logo", texts.lines[2].text.text);

		// The menu's Language list: the setting, then the strings at once, then the menu again.
		PlayerPrefs.SetInt("Language", 1);
		Main.ChangeLanguage();
		Assert.Equal("Да", Main.strings[10]);
		Load(1);
		Assert.Equal("ТАБЛИЦЫ ЛИДЕРОВ", texts.lines[0].text.text);
		Assert.StartsWith("Отталкивайтесь от стен, чтобы забраться выше" + Environment.NewLine, texts.lines[1].text.text);

		// Back to English (as a reset of the saves leaves it), then the menu reloads.
		PlayerPrefs.SetInt("Language", 0);
		Load(1);
		Assert.Equal("LEADERBOARDS", texts.lines[0].text.text);
	}

	[Fact]
	public void QuotedCellsHoldDelimitersLineBreaksAndQuotes()
	{
		Resources.Add("Table", new TextAsset("Key,Text\r\na,\"x, \"\"y\"\"\r\nz\"\r\n\r\nb\n"));
		List<Dictionary<string, object>> rows = CSVReader.Read("Table");
		Assert.Equal(2, rows.Count);
		Assert.Equal("a", rows[0]["Key"]);
		Assert.Equal("x, \"y\"\r\nz", rows[0]["Text"]);
		Assert.Equal("b", rows[1]["Key"]);
		Assert.Equal("", rows[1]["Text"]);
	}

	[Fact]
	public void EmptyCellFallsBackToEnglish()
	{
		Resources.Add("Localization", new TextAsset("English,Русский,Deutsch,Español,Français,Simple Chinese\nYes,Да,,,,\nNo,,Nein,,,\n"));
		PlayerPrefs.SetInt("Language", 1);
		LevelScene.Obj("Main").AddComponent<Main>();
		Assert.Equal(new[] { "Да", "No" }, Main.strings);

		PlayerPrefs.SetInt("Language", 2);
		Main.ChangeLanguage();
		Assert.Equal(new[] { "Yes", "Nein" }, Main.strings);
	}
}
