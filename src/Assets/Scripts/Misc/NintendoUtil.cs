/// <summary>
/// HasWordProfanity returns false for every word, and Init does nothing.
/// </summary>
public static class NintendoUtil {
  public static void Init() { }

  public static bool HasWordProfanity(string word) {
    return false;
  }
}
