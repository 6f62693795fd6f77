/*
 * Holds user options in public static fields and persists them as name=value lines. Init assigns
 * each line to the matching primitive or enum field by reflection, WriteInitFile writes every such
 * field back with enums as numbers, and ApplyAudioSettings pushes the three volumes to the
 * listener and the mixer groups. Fields of other types are never saved or loaded.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Quantum;
using UnityEngine;
using UnityEngine.Audio;

public static class UserSettings {
  public static float MasterVolume = 1f;
  public static float MusicVolume = 1f;
  public static float SFXVolume = 1f;
  public static float MouseSensitivity = 1f;
  public static bool DashInAimDirection;
  public static bool ShowFPS;
  public static bool ShowPing;
  public static bool ExhibitionMode;
  public static bool ForceMouseCursorVisible;
  public static bool FollowFirstPlayer;
  public static bool StationaryCam;
  public static bool HideIngameUI;
  public static bool PreserveReplays;
  public static bool FasterBullets;
  public static float FasterBulletInitialDelay = 1f;
  public static float FasterBulletSequentialDelay = 30f;
  public static float BulletSpeedIncrease = 10f;
  public static bool FasterAmmunitionSpawn;
  public static float AmmunitionSpawnInitiaDelay = 1f;
  public static float AmmunitionSpawnSequentialDelay = 30f;
  public static float AmmunitionSpawnIncrease = 10f;
  /// <summary>
  /// ~0 sets every bit of the value, which is -1 as an int.
  /// </summary>
  public static EMatchType MatchType = (EMatchType)~0;
  public static Modifier Modifier = Modifier.Default;

  static FieldInfo[] Fields {
    // Rebuilt by reflection on each access; Init rescans the fields once per line.
    get { return Array.FindAll(typeof(UserSettings).GetFields(BindingFlags.Public | BindingFlags.Static), f => f.FieldType.IsPrimitive || f.FieldType.IsEnum); }
  }

  public static void Init() {
    if (!File.Exists(FileLocations.IniPath))
      return;
    // A missing file leaves the defaults; a name given twice ends with the later line's value.
    foreach (string line in File.ReadAllLines(FileLocations.IniPath)) {
      int separator = line.IndexOf('=');
      // Lines without '=' or naming no field are skipped; names match exactly and case-sensitively
      // after trimming.
      FieldInfo field = separator < 0 ? null : Array.Find(Fields, f => f.Name == line.Substring(0, separator).Trim());
      if (field == null)
        continue;
      string value = line.Substring(separator + 1).Trim();
      // Only format and overflow errors are logged and skipped, e.g. "ShowFPS=yes"; other
      // exceptions propagate.
      try {
        // Enums are read as integers, like "MatchType=3"; a member name fails with FormatException
        // and is logged.
        if (field.FieldType.IsEnum)
          field.SetValue(null, Enum.ToObject(field.FieldType, long.Parse(value, CultureInfo.InvariantCulture)));
        else
          field.SetValue(null, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
      } catch (Exception e) when (e is FormatException || e is OverflowException) {
        Debug.LogWarning($"Skipped '{line}' in {FileLocations.IniPath}: {e.Message}");
      }
    }
  }

  public static void WriteInitFile() {
    StringBuilder ini = new StringBuilder();
    foreach (FieldInfo field in Fields) {
      object value = field.GetValue(null);
      if (field.FieldType.IsEnum)
        value = Convert.ToInt64(value);
      // Invariant culture writes floats with '.', so Init reads them back on any system locale.
      ini.Append(field.Name).Append('=').Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append('\n');
    }
    Directory.CreateDirectory(Path.GetDirectoryName(FileLocations.IniPath));
    File.WriteAllText(FileLocations.IniPath, ini.ToString());
  }

  public static void ApplyAudioSettings() {
    AudioListener.volume = MasterVolume;
    SetGroupVolume(Game.Assets.AudioSettings.MusicGroup, "MusicVolume", MusicVolume);
    SetGroupVolume(Game.Assets.AudioSettings.SoundeffectGroup, "SFXVolume", SFXVolume);
  }

  static void SetGroupVolume(AudioMixerGroup group, string parameter, float volume) {
    // Skips a missing group; otherwise converts linear volume to decibels: 1 gives 0 dB, 0.5 about
    // -6 dB, and 0 is floored to 0.0001, giving -80 dB instead of negative infinity.
    if (group != null)
      group.audioMixer.SetFloat(parameter, Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20f);
  }
}
