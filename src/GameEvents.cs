/// <summary>
/// Static event hub: GoalReached calls every handler subscribed to OnGoalReached, doing nothing
/// when there are none.
/// </summary>
public static class GameEvents
{

	public delegate void GameEvent();
	public static GameEvent OnGoalReached;

	public static void GoalReached()
    {
		if (OnGoalReached != null)
        {
			OnGoalReached();
		}
    }
}
