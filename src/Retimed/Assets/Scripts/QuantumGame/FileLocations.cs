using System;
using System.IO;
using UnityEngine;

public static class FileLocations {
  /// <summary>
  /// Directory where replays will be saved by default.
  /// </summary>
  public static readonly string ReplayDirectory;
  /// <summary>
  /// Path to user settings.
  /// </summary>
  public static readonly string IniPath;
  /// <summary>
  /// Path to SaveData.
  /// </summary>
  public static readonly string SaveDataPath;

  static FileLocations() {
    // Replays go under the user's Personal folder, while settings and save data use Unity's
    // persistentDataPath.
    ReplayDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Retimed/Replays");
    IniPath = Path.Combine(Application.persistentDataPath, "Settings.ini");
    SaveDataPath = Path.Combine(Application.persistentDataPath, "SaveData.save");
  }
}
