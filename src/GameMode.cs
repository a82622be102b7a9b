/*
 * Holds the menu's size and opponent choices in static fields so the game scene can read them.
 * Also turns those choices into a board edge length and an AI configuration.
 */
using Assets.Assets.Scripts.AI;

public enum Size
{
	Small,
	Medium,
	Large,
}

public enum Opponent
{
	Player,
	AIEasy,
    AIMedium,
    AIHard,
}

public static class GameMode
{
	public static Size Size;
	public static Opponent Opponent;

    /// <summary>
    /// Arguments are (kept candidates, search depth): easier levels keep more random candidates and
    /// search shallower. Two-player games get null.
    /// </summary>
    public static ABPruning GetAI()
    {
        switch (Opponent)
        {
            case Opponent.AIEasy:
                return new ABPruning(5, 1);
            
            case Opponent.AIMedium:
                return new ABPruning(4, 3);
            
            case Opponent.AIHard:
                return new ABPruning(3, 5);
            
            default:
                return null;
        }
    }

    /// <summary>
    /// Small and Medium both give 7, and any other value also defaults to 7.
    /// </summary>
    public static int GetBoardSize()
    {
        switch (Size)
        {
            case Size.Small:
				return 7;
            
            case Size.Medium:
				return 7;
            
            case Size.Large:
				return 9;
            
            default:
				return 7;
        }
    }
}
