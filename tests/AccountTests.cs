/*
 * Checks account persistence, each test starting from Scene.New(). A fresh account from
 * AccountManager.Load has the starting values. Once saved, it is written to player.db under the
 * persistent data path, with a marker name that cannot be read in the file's text, and it loads
 * back equal and not dirty. A file cut to half its bytes loads as a fresh account for the same
 * user.
 */
using System.IO;
using Stockage;
using UnityEngine;
using Xunit;

public class AccountTests
{
	[Fact]
	public void NewAccountSavesEncryptedAndLoadsBackEqual()
	{
		Scene.New();
		var a = AccountManager.Load("player");
		Assert.Equal(3, a.get_counter("revival"));
		Assert.Equal("wipe3", a.get_key("bike"));
		Assert.True(a.test_marker("wipe3"));
		Assert.Equal(0u, a.Coins);

		a.Coins = 120;
		a.set_marker("barspin");
		a.m_best_score.distance = 4321;
		a.m_missionstate.missionMeasure2 = 7;
		Assert.True(AccountManager.Save(a));
		string path = Application.persistentDataPath + "/player.db";
		Assert.DoesNotContain("barspin", File.ReadAllText(path));

		var b = AccountManager.Load("player");
		Assert.False(b.m_dirty);
		Assert.Equal(120u, b.Coins);
		Assert.Equal(a.m_attribs, b.m_attribs);
		Assert.Equal(4321, b.m_best_score.distance);
		Assert.Equal(7, b.m_missionstate.missionMeasure2);
	}

	[Fact]
	public void DamagedFileGivesNewAccount()
	{
		Scene.New();
		var a = AccountManager.Load("player");
		a.Coins = 50;
		AccountManager.Save(a);
		string path = Application.persistentDataPath + "/player.db";
		var bytes = File.ReadAllBytes(path);
		// Keeping only the first half of the bytes, such as 100 of 200, damages the file while
		// leaving it in place.
		File.WriteAllBytes(path, bytes[..(bytes.Length / 2)]);

		var b = AccountManager.Load("player");
		Assert.Equal(0u, b.Coins);
		Assert.Equal("player", b.m_user_id);
		Assert.Equal(3, b.get_counter("revival"));
	}
}
