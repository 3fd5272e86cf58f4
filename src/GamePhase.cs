/// <summary>
/// The phases of a run that GameManager drives: FIRST_HIT waits on the home screen, HITS flies, END
/// shows the reward.
/// </summary>
public enum GamePhase
{
    FIRST_HIT,
    HITS,
    END
}
