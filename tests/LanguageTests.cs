/*
 * Sets a French device and checks translation at three levels. Translate.translate looks keys up
 * in the global tables. A TranslationComponent fills the page's UIText items by their names.
 * UILanguageCompatability items are shown only for the device language. A missing key returns the
 * key itself and logs an error, while a device language with no table falls back to English.
 */
using UnityEngine;
using Xunit;

public class LanguageTests
{
	/// <summary>
	/// Builds a table from name/text pairs taken in order; an odd trailing entry is dropped by the
	/// integer division.
	/// </summary>
	static TranslationTable Table(SystemLanguage language, params string[] pairs)
	{
		var items = new TranslationItem[pairs.Length / 2];
		for (int i = 0; i < items.Length; ++i) items[i] = new TranslationItem { name = pairs[2 * i], text = pairs[2 * i + 1] };
		return new TranslationTable { language = language, translations = items };
	}

	[Fact]
	public void FrenchDeviceGetsFrenchTextsTheKeyWhenMissingEnglishWithoutATableAndOnlyFrenchItems()
	{
		Scene.New();
		Application.SetDevice(Application.persistentDataPath, SystemLanguage.French);
		var game = Scene.Add<Game>("Game");
		var translate = Scene.Add<Translate>("Translate", null, t => t.m_translations = new[] {
			Table(SystemLanguage.English, "Yes", "YES", "Play", "PLAY"),
			Table(SystemLanguage.French, "Yes", "OUI") });
		var page = Scene.Page("options");
		var title = Scene.Item<UIText>("title", page, 100, 20, clickable: false);
		var help = Scene.Item<UIText>("help", page, 100, 60, clickable: false);
		page.gameObject.AddComponent<TranslationComponent>().m_translations = new[] {
			Table(SystemLanguage.English, "title", "Language", "help", "Tilt to turn"),
			Table(SystemLanguage.German, "title", "Sprache"),
			Table(SystemLanguage.French, "title", "Langue", "help", "Penchez pour tourner") };
		page.gameObject.AddComponent<UILanguageChooser>();
		var flags = new UIImage[3];
		var languages = new[] { SystemLanguage.English, SystemLanguage.French, SystemLanguage.German };
		for (int i = 0; i < 3; ++i)
		{
			flags[i] = Scene.Item<UIImage>("rate us " + languages[i], page, 300, 300);
			flags[i].gameObject.AddComponent<UILanguageCompatability>().m_ForLanguage = languages[i];
		}
		Scene.Activate(game, translate, page);
		UI.GoPage("options");
		Scene.Frames(2);

		Assert.Equal("OUI", Translate.translate("Yes"));
		Assert.Equal("Play", Translate.translate("Play"));		// not in the French table: the key, and an error
		Assert.Contains("not in translations :Play", Scene.Log.ToString());
		Assert.Equal("Langue", title.m_text);
		Assert.Equal("Penchez pour tourner", help.m_text);
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(flags, f => f.gameObject.activeSelf && f.enabled));
		// All three flags share one place, so find_under_pos at that centre is expected to pick
		// the one visible French flag.
		Assert.Same(flags[1], page.find_under_pos(flags[1].ComputedRect.center));
		Application.SetDevice(Application.persistentDataPath, SystemLanguage.German);		// no German table: English
		Assert.Equal("PLAY", Translate.translate("Play"));
	}
}
