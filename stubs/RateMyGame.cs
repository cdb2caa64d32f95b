// Stand-in for RateMyGame, the store's review prompt: it only says that it asked.
using System;

public class RateMyGame
{
    public static RateMyGame instance = new RateMyGame();

    public void AskForReview() => Console.WriteLine("review: asked the player to rate the game");
}
