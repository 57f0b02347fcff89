/// <summary>
/// The best score kept on this device for each match.
/// </summary>
public class LocalLeaderboards {

  public bool IsHighScore( string matchID, int score ) {
    int best;
    return !MetaGameService.Instance.Load().HighScores.TryGetValue( matchID, out best ) || score > best;
  }

  public void Record( string matchID, int score ) {
    MetaGameService.State state = MetaGameService.Instance.Load();
    if( IsHighScore( matchID, score ) ) {
      state.HighScores[ matchID ] = score;
      MetaGameService.Instance.Store( state );
    }
  }
}
