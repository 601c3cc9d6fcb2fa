/*
 * Writes two settings files in a fresh data folder, then damages the main file. LoadGameSettings
 * must still return the earlier save, read back from its backup.
 */
using System;
using System.IO;
using Xunit;

public class SaveTests
{
	[Fact]
	public void GameSettingsAreWrittenAndReadBackWithTheirBackup()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
		FileIO.SaveGameSettings(new GameSettings { lastGamePlayed = "Hero1", audioVolume = new float[] { 0.8f } });
		FileIO.SaveGameSettings(new GameSettings { lastGamePlayed = "Hero2", audioVolume = new float[] { 0.5f } });
		Assert.Equal("Hero2", FileIO.LoadGameSettings().lastGamePlayed);

		string dir = UnityEngine.Application.persistentDataPath;
		File.WriteAllText(dir + "/settings.igd", "damaged");
		Assert.Equal("Hero1", FileIO.LoadGameSettings().lastGamePlayed);
	}
}
