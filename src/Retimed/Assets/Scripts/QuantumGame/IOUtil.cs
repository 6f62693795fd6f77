/*
 * File-system wrappers: Init ensures the replay folder exists, the Try methods turn any exception
 * into false, and CreateUniquePath builds a timestamped path that no file yet uses.
 */
using System;
using System.IO;

public static class IOUtil {
  public static void Init() {
    Directory.CreateDirectory(FileLocations.ReplayDirectory);
  }

  public static bool FileExists(string path) {
    return File.Exists(path);
  }

  public static bool DirectoryExists(string path) {
    return Directory.Exists(path);
  }

  public static string[] GetFiles(string directory, string extension) {
    // Searches only the directory itself; extension should include its dot, so ".bin" becomes the
    // pattern "*.bin".
    return Directory.GetFiles(directory, "*" + extension);
  }

  public static bool TryDelete(string path) {
    try {
      File.Delete(path);
      return true;
    } catch (Exception) {
      return false;
    }
  }

  public static bool TryWriteAllBytes(string path, byte[] bytes) {
    try {
      File.WriteAllBytes(path, bytes);
      return true;
    } catch (Exception) {
      return false;
    }
  }

  public static string CreateUniquePath(string directory, string name, bool createDirectory, string extension) {
    if (createDirectory)
      Directory.CreateDirectory(directory);
    string baseName = name + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
    string path = Path.Combine(directory, baseName + extension);
    // Tries "name <timestamp>.ext", then "(1)", "(2)" and so on before the extension while that
    // file exists; the timestamp has second resolution, so calls within the same second get
    // suffixes.
    for (int i = 1; File.Exists(path); i++)
      path = Path.Combine(directory, baseName + " (" + i + ")" + extension);
    return path;
  }
}
