using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace Retimed.Tests
{
	static class TestDataFolder
	{
		[ModuleInitializer]
		internal static void Init()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RETIMED_DATA")))
				Environment.SetEnvironmentVariable("RETIMED_DATA", Path.Combine(Path.GetTempPath(), "retimed-tests-" + Environment.ProcessId));
		}
	}

	[Collection("Engine")]
	public class UserSettingsTests
	{
		[Fact]
		public void WrittenSettingsAreReadBackByInit()
		{
			string path = FileLocations.IniPath;
			string saved = File.Exists(path) ? File.ReadAllText(path) : null;
			float volume = UserSettings.MusicVolume, delay = UserSettings.FasterBulletSequentialDelay;
			bool fps = UserSettings.ShowFPS;
			EMatchType matchType = UserSettings.MatchType;
			try
			{
				UserSettings.MusicVolume = 0.37f;
				UserSettings.FasterBulletSequentialDelay = 12.5f;
				UserSettings.ShowFPS = true;
				UserSettings.MatchType = (EMatchType)~0;
				UserSettings.WriteInitFile();

				UserSettings.MusicVolume = 1f;
				UserSettings.FasterBulletSequentialDelay = 30f;
				UserSettings.ShowFPS = false;
				UserSettings.MatchType = default;
				UserSettings.Init();

				Assert.Equal(0.37f, UserSettings.MusicVolume);
				Assert.Equal(12.5f, UserSettings.FasterBulletSequentialDelay);
				Assert.True(UserSettings.ShowFPS);
				Assert.Equal((EMatchType)~0, UserSettings.MatchType);
			}
			finally
			{
				if (saved == null)
					File.Delete(path);
				else
					File.WriteAllText(path, saved);
				UserSettings.MusicVolume = volume;
				UserSettings.FasterBulletSequentialDelay = delay;
				UserSettings.ShowFPS = fps;
				UserSettings.MatchType = matchType;
			}
		}
	}
}
