/*
 * Totals the Score of each player listed on a local score display, skipping any player for whom
 * GetPlayer returns null, and rewrites the text only when the total differs from the cached
 * DisplayedScore.
 */
using Quantum;
using Quantum.Retimed.Assets;

public static unsafe partial class UISystem {
  static void UpdateScoreDisplay(Frame f, LocalScoreDisplay scoreDisplay, RoundSettings settings) {
    var score = 0;
    for (var i = 0; i < scoreDisplay.Players.Count; i++) {
      var player = f.GetPlayer(scoreDisplay.Players[i]);
      if (player != null) {
        score += player->Fields.Score;
      }
    }

    if (scoreDisplay.DisplayedScore != score) {
      scoreDisplay.Reference.ScoreText.text = MathUtil.ToStringCached(score);
      scoreDisplay.DisplayedScore = score;
    }
  }
}
