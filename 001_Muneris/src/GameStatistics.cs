/// <summary>
/// Counters saved by GameData; Init zeroes the two session spree fields every time it loads them.
/// </summary>
public class GameStatistics
{
    public int numOfGetBonus;
    public int numOfLoggedIn;
    public int numCustomersServed;
    public int numDishesCooked;
    public int maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession;
    public int maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession;
    public int numOfPickBonus;
    public int numOfPickOfflineBonus;
}
