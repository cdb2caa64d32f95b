/*
 * xUnit tests that drive the game through the scene's own code, launching a scene, tapping
 * commands by name and running the clock on, then asserting on the UI, the board and the saved
 * prefs. Tap is the single way in: it swaps Console.Out so that sounds, ads and other printed side
 * effects can be checked as text. Game and Ui always read Scene.current, which Launch and the
 * restart command replace, so they must not be cached across those calls. The fixed numbers here
 * (35 rings and two of each special ring on a first launch, one ring per placement) come from the
 * asserts themselves.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds scene 0 through example/'s own code and acts as the scene's buttons do.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Read fresh on every use because each launch or restart installs a new Scene.current.
    /// </summary>
    static GameManager Game => Scene.current.game;
    static UiManager Ui => Scene.current.ui;

    static Scene Launch(bool ads = true, string prefs = null)
    {
        // Static flag read by the launch, so it has to be set before Scene.Launch runs.
        GoogleMobileAdController.noAdLoaded = !ads;
        return Scene.Launch(prefs);
    }

    /// <summary>Taps as the button would, runs the clock on, and returns what was printed meanwhile.</summary>
    static string Tap(string command, float seconds = 3)
    {
        // The writer is swapped for the whole tap and run, so output from timed steps that finish
        // during Scene.Run is captured as well.
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            // The scene must accept the command name, or the test fails here rather than silently
            // doing nothing.
            Assert.True(Scene.current.Tap(command));
            Scene.Run(seconds);
        }
        finally
        {
            // Restored in finally so a failing assert does not leave later tests writing into this
            // discarded buffer.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>A first launch and a game in this mode; the first tap of a mode only shows the help.</summary>
    static void StartGame(string mode, string opponent = "single", bool ads = true)
    {
        Launch(ads);
        Tap(opponent);
        // The first tap of a mode opens the help and the second builds the board, so two taps are
        // needed.
        Tap(mode);
        Tap(mode);
    }

    static void Own(string player, params int[] cells)
    {
        // Ownership is just the dot's tag, "0" or "1", so the tests set up a board without playing
        // for it.
        foreach (int i in cells) Game.dots[i].tag = player;
    }

    /// <summary>Rolls, gives the cell the rolled total, and taps it for the player.</summary>
    static string PlaceAt(int cell, int player = 0, float seconds = 3)
    {
        // Rolling with zero seconds, then overwriting the cell's number with the total, makes any
        // chosen cell match the roll whatever the board layout.
        Tap("roll", 0);
        Game.dots[cell].number = Game.diceNo;
        // The third word of the command is the player the tap acts for.
        return Tap("dot " + cell + " " + player, seconds);
    }

    static string Text(Transform t) => t.GetComponent<Text>().text;
    /// <summary>
    /// The count label is the button's second child.
    /// </summary>
    static string Count(Image button) => Text(button.transform.GetChild(1));
    static bool Shown(Transform t) => t.gameObject.activeSelf;

    static int[] LitCells() => Enumerable.Range(0, Game.dots.Count).Where(i => Scene.Lit(Game.dots[i])).ToArray();

    [Fact]
    public void LaunchGrantsRingsOnceAndCountsEachLaunch()
    {
        // The temp file is deleted at once so the prefs path starts absent, making this a true
        // first launch.
        string prefs = Path.GetTempFileName();
        File.Delete(prefs);
        Scene s = Launch(prefs: prefs);
        Assert.True(Shown(s.ui.menuPanel) && !Shown(s.ui.boardPanel));
        // A first launch shows 35 rings, a best of 0, and two of each special ring.
        Assert.Equal(("35", "Best : 0"), (Text(Game.ringText.transform), s.ui.bestText.text));
        Assert.All(new[] { Ui.dImage, Ui.eImage, Ui.mImage, Ui.tImage }, b => Assert.Equal("2", Count(b)));

        PlayerPrefs.SetInt(GameKey.kPrefDestroyerRing, 1);
        Launch(prefs: prefs);
        // The destroyer count set to 1 survives the second launch, so the grant of two is not
        // repeated, while the launch counter has reached 2.
        Assert.Equal(("35", "1", 2), (Game.ringText.text, Count(Ui.dImage), PlayerPrefs.GetInt(GameKey.kPrefTotalGameCounter)));

        // Test mode wipes the prefs, so every launch is a first one, and keeps 50 of each special ring.
        Scene.testMode = true;
        Launch(prefs: prefs);
        Scene.testMode = false;
        // Here the counter is back at 1 and the destroyer count at 50, as after a wiped first
        // launch.
        Assert.Equal(("35", "50", 1), (Game.ringText.text, Count(Ui.dImage), PlayerPrefs.GetInt(GameKey.kPrefTotalGameCounter)));
        File.Delete(prefs);
    }

    [Fact]
    public void OpponentButtonsShowTheModePopUpAndChooseTheAi()
    {
        foreach (var (button, ai) in new[] { ("single", true), ("two", false), ("multi", false) })
        {
            Launch();
            // Starting from the opposite value proves that the button itself sets isAi.
            Game.isAi = !ai;
            Tap(button);
            Assert.True(Shown(Ui.popUp));
            Assert.Equal(ai, Game.isAi);
        }
    }

    [Theory]
    [InlineData("row", 42, "Row")]
    [InlineData("column", 42, "Coloum")]
    [InlineData("advance", 49, "Advance")]
    public void FirstModeTapShowsHelpThenTheBoardIsBuiltWithinTheCaps(string mode, int cells, string title)
    {
        Launch();
        Tap("single");
        Tap(mode);
        Assert.True(Shown(Scene.current.help.help_panel.transform));
        // After the first tap only the help is open and no board exists yet.
        Assert.Empty(Game.dots);

        Tap(mode);
        Assert.Equal(cells, Game.dots.Count);
        var perNumber = Game.dots.GroupBy(d => d.number).ToDictionary(g => g.Key, g => g.Count());
        for (int n = 2; n <= 12; n++)
            Assert.Equal(cells == 49 ? (n >= 5 && n <= 9 ? 5 : 4) : (n == 2 || n == 12 ? 3 : 4), perNumber[n]);
        // Titles are compared by sprite name, spelled as the scene names them.
        Assert.Equal(title, Ui.titleTextAtGame.sprite.name);
        Assert.Equal("YOU", Game.playerTurnDisplayText.text);
        Assert.True(Shown(Ui.boardPanel) && !Shown(Ui.menuPanel) && !Shown(Ui.popUp));
    }

    [Fact]
    public void TooFewRingsOffersTheVideoOrSaysSo()
    {
        foreach (bool ads in new[] { true, false })
        {
            Launch(ads);
            Tap("single");
            Tap("row");
            // AddRing(0) adds nothing; with 20 saved rings it leaves the game too short of rings
            // to start a row game.
            PlayerPrefs.SetInt(GameKey.kPrefRing, 20);
            Game.AddRing(0);
            Tap("row");
            Assert.Empty(Game.dots);
            // With ads loaded the video is offered; without them only the insufficient-rings
            // pop-up appears.
            Assert.Equal((ads, !ads), (Shown(Ui.rewardVideoPopUp), Shown(Ui.insufficientRingPopUp)));
        }
        // Closes the pop-up left open by the ads-off pass of the loop.
        Tap("ok");
        Assert.False(Shown(Ui.insufficientRingPopUp));
    }

    [Fact]
    public void RewardVideoGivesTenRingsAndHidesThePopUps()
    {
        Launch();
        Tap("shop");
        Tap("buy destroyer");
        // 35 rings cannot pay for a destroyer, so the video offer appears instead of a purchase.
        Assert.True(Shown(Ui.rewardVideoPopUp));

        Assert.Contains("reward video played", Tap("watch"));
        // 35 + 10 = 45 after the reward.
        Assert.Equal("45", Game.ringText.text);
        Assert.False(Shown(Ui.rewardVideoPopUp) || Shown(Ui.popUp));
    }

    [Fact]
    public void HelpNextTurnsThreePagesAndClosesBackAtPageOne()
    {
        Launch();
        Tap("single");
        Tap("row");
        Help help = Scene.current.help;
        // Child 3 of the help panel is the button whose sprite switches between next and close.
        Image button = help.help_panel.transform.GetChild(3).GetComponent<Image>();
        Tap("next");
        Tap("next");
        // After two taps the first two pages have slid to -1000 and the third sits at 0.
        Assert.Equal((-1000f, -1000f, 0f, "close"), (help.content[0].anchoredPosition.x, help.content[1].anchoredPosition.x, help.content[2].anchoredPosition.x, button.sprite.name));
        Tap("next");
        Assert.False(help.help_panel.activeSelf);
        Assert.All(help.content, page => Assert.Equal(0f, page.anchoredPosition.x));
        Assert.Equal("next", button.sprite.name);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RollLightsExactlyTheFreeCellsOfTheTotal(bool isImage)
    {
        Launch();
        Game.isImage = isImage;
        Tap("single");
        Tap("row");
        Tap("row");
        // Player 1 owns every third cell (0, 3, 6 …), so those cells must stay dark even when
        // their number matches the roll.
        Own("1", Enumerable.Range(0, 42).Where(i => i % 3 == 0).ToArray());
        Assert.Contains("sound: dice", Tap("roll"));

        // The face value is read from the sprite name after its first four characters.
        int Face(int i) => int.Parse(Game.diceText.GetChild(i).GetComponent<Image>().sprite.name.Substring(4));
        int total = Face(0) + Face(1);
        Assert.Equal(total, Game.diceNo);
        // The lit cells are exactly the free cells whose number equals the total.
        Assert.Equal(Enumerable.Range(0, 42).Where(i => Game.dots[i].number == total && i % 3 != 0), LitCells());

        // A second roll in the same turn plays no sound and leaves the faces unchanged.
        Assert.DoesNotContain("sound: dice", Tap("roll"));
        Assert.Equal(total, Face(0) + Face(1));
    }

    [Fact]
    public void PlacingTakesALitCellForOneRingAndPassesTheTurn()
    {
        StartGame("row", "two");
        Tap("roll");
        int[] lit = LitCells();
        Own("1", lit[1]);
        // None of these three taps is accepted: a cell of another number, a lit cell already
        // owned, and a lit cell tapped for player 1 out of turn.
        Tap("dot " + Game.dots.First(d => d.number != Game.diceNo).seq);
        Tap("dot " + lit[1]);
        Tap("dot " + lit[0] + " 1");
        Assert.Equal((0, "35", "1"), (Game.CurrentPlayer, Game.ringText.text, Game.dots[lit[1]].tag));

        Tap("dot " + lit[0]);
        // The accepted tap takes the cell for player 0, costs one ring (35 to 34) and passes the
        // turn.
        Assert.Equal(("0", "34", 1), (Game.dots[lit[0]].tag, Game.ringText.text, Game.CurrentPlayer));
        Assert.Equal("ring0", Game.dots[lit[0]].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name);
    }

    [Theory]
    [InlineData("row", new[] { 7, 9, 13 }, 11)]
    [InlineData("column", new[] { 3, 10, 31 }, 17)]
    [InlineData("advance", new[] { 43, 45, 48 }, 44)]
    [InlineData("advance", new[] { 2, 16, 30 }, 23)]
    [InlineData("advance", new[] { 12, 18, 24 }, 6)]
    [InlineData("advance", new[] { 8, 16, 24 }, 0)]
    public void FourOfYoursInALineWinsAndPays(string mode, int[] mine, int last)
    {
        StartGame(mode);
        Own("0", mine);
        string printed = PlaceAt(last);
        // A win shows "You Win", raises the best to 1 and leaves 38 rings, three more than the 35
        // granted at launch.
        Assert.Equal(("You Win", "38", "Best : 1"), (Game.playerWinText.text, Game.ringText.text, Ui.bestText.text));
        Assert.True(Shown(Game.winPanel.transform));
        Assert.Contains("review: asked", printed);
        Transform panel = Game.winPanel.transform;
        // Every child of the win panel is shown.
        Assert.All(Enumerable.Range(0, panel.childCount), i => Assert.True(panel.GetChild(i).gameObject.activeSelf));
        Assert.Contains("I won 1 times", Tap("share"));
        Assert.Contains("best 1", Tap("leaderboard"));
    }

    [Fact]
    public void AdvanceDiagonalStopsAtTheRightEdge()
    {
        StartGame("advance");
        Own("0", 12, 20, 28);
        // Owning 4, 12, 20 and 28 is not treated as a win; the game goes on to player 1.
        PlaceAt(4, 0, 0);
        Assert.Equal(1, Game.CurrentPlayer);
    }

    [Fact]
    public void TwoPlayersTakeTurnsAndTheOthersFourFails()
    {
        StartGame("row", "two");
        PlaceAt(40);
        Tap("roll");
        Dot lit = Game.highlightedDots[0];
        Tap("dot " + lit.seq);
        // A tap made for player 0 during player 1's turn changes nothing.
        Assert.Equal(("Untagged", 1), (lit.tag, Game.CurrentPlayer));

        Tap("dot " + lit.seq + " 1");
        Assert.Equal(("1", 0), (lit.tag, Game.CurrentPlayer));
        Assert.Equal("ring1", lit.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name);

        PlaceAt(41);
        Own("1", 0, 1, 2);
        string printed = PlaceAt(3, 1);
        // Player 1's four ends the game as a failure from player 0's side, and the best stays at
        // 0.
        Assert.Equal(("You Failed", "Best : 0"), (Game.playerWinText.text, Ui.bestText.text));
        Assert.Contains("sound: fail", printed);
        Assert.True(Shown(Game.winPanel.transform));

        // An interstitial comes on every second result.
        Tap("restart");
        Tap("two");
        Tap("row");
        Own("0", 0, 1, 2);
        // Of the fail result and the following win, exactly one prints the interstitial.
        Assert.Equal(1, new[] { printed, PlaceAt(3) }.Count(p => p.Contains("interstitial")));
    }

    [Fact]
    public void AiRollsThinksAndPlacesThenTheTurnComesBack()
    {
        StartGame("row");
        Tap("roll");
        // Half a second in, the AI holds the turn and is still thinking.
        Tap("dot " + LitCells()[0], 0.5f);
        Assert.Equal((1, "AI"), (Game.CurrentPlayer, Game.playerTurnDisplayText.text));
        Assert.True(Shown(Game.thinkingText));
        Dot[] choices = Game.highlightedDots.ToArray();
        Assert.All(choices, d => Assert.True(d.number == Game.diceNo && d.CompareTag("Untagged")));

        // One more second lets the AI place on exactly one of the cells it had lit and hand the
        // turn back.
        Scene.Run(1);
        Assert.False(Shown(Game.thinkingText));
        Assert.Single(choices, d => d.CompareTag("1"));
        Assert.Equal((0, "YOU"), (Game.CurrentPlayer, Game.playerTurnDisplayText.text));

        // The 42 cells bound the game, so the loop stops by then even without a result.
        for (int move = 0; move < 42 && !Shown(Game.winPanel.transform); move++)
        {
            Tap("roll", 0);
            Tap("dot " + LitCells()[0]);
        }
        Assert.Contains(Game.playerWinText.text, new[] { "You Win", "You Failed" });
    }

    [Fact]
    public void SpecialRingsTargetTheirCellsUseStockAndPassTheTurn()
    {
        StartGame("row", "two");
        Own("1", 0, 1);
        Tap("roll");
        int[] diceLit = LitCells();
        Tap("destroyer");
        // A destroyer tap lights the opponent's cells, here 0 and 1, in place of the dice cells.
        Assert.Equal(new[] { 0, 1 }, LitCells());
        Tap("destroyer");
        // Tapping the same ring again cancels it and restores the dice highlight.
        Assert.Equal(diceLit, LitCells());
        Tap("destroyer");
        Tap("dot 5");
        // Dot 5 is not the opponent's, so nothing is spent and the turn stays with player 0.
        Assert.Equal((0, "2"), (Game.CurrentPlayer, Count(Ui.dImage)));
        Tap("dot 0", 0.2f);
        // After 0.2 seconds the blast is still showing; the removal completes after the longer
        // run.
        Assert.True(Game.destroyerBlast.gameObject.activeSelf);
        Scene.Run(3);
        Assert.False(Game.destroyerBlast.gameObject.activeSelf);
        Assert.Equal(("Untagged", 1, "1", RingType.None), (Game.dots[0].tag, Game.CurrentPlayer, Count(Ui.dImage), Game.ringType));

        Tap("manipulator");
        // During player 1's turn this tap leaves ringType unchanged.
        Assert.Equal(RingType.None, Game.ringType);
        PlaceAt(41, 1);
        Tap("manipulator");
        Tap("dot 1");
        // The manipulator turns player 1's dot to player 0, spends one and passes the turn.
        Assert.Equal(("0", 1, "1"), (Game.dots[1].tag, Game.CurrentPlayer, Count(Ui.mImage)));

        PlaceAt(40, 1);
        Tap("extra");
        Tap("dot 6");
        Assert.Equal(("0", 1, "1"), (Game.dots[6].tag, Game.CurrentPlayer, Count(Ui.eImage)));

        PlaceAt(39, 1);
        Tap("trap");
        Tap("dot 10");
        // A trap leaves the dot free but marked, and still passes the turn.
        Assert.Equal(("Untagged", true, 1, "1"), (Game.dots[10].tag, Game.dots[10].isTrap, Game.CurrentPlayer, Count(Ui.tImage)));
        PlaceAt(10, 1);
        // Player 1 landing on the trap loses the dot and the trap, and the turn returns to player
        // 0.
        Assert.Equal(("Untagged", false, 0), (Game.dots[10].tag, Game.dots[10].isTrap, Game.CurrentPlayer));
    }

    [Fact]
    public void TutorialsFollowTheRollTapAndSpecialRing()
    {
        StartGame("row");
        Help help = Scene.current.help;
        Assert.True(help.helpPanelInGame.activeSelf && help.hand.activeSelf);
        Tap("roll");
        Assert.Equal((false, "Click on anyone number"), (help.hand.activeSelf, help.help_Text.text));
        int cell = LitCells()[0];
        Tap("dot " + cell, 0);
        // Placing the first ring finishes the dice tutorial and hides the in-game help.
        Assert.Equal(("0", false, true), (Game.dots[cell].tag, help.helpPanelInGame.activeSelf, help.isDiceHelpComplete));

        Tap("restart");
        Tap("single");
        Tap("row");
        // The completed dice tutorial is remembered across the restart, so it does not show again.
        Assert.False(Scene.current.help.helpPanelInGame.activeSelf);
        Tap("roll");
        Tap("dot " + LitCells()[0]);
        help = Scene.current.help;
        // After a placement in the new game, the special-ring tutorial appears instead.
        Assert.Equal((true, "Use Special Rings"), (help.helpPanelInGame.activeSelf, help.help_Text.text));
        Tap("trap");
        Assert.False(help.helpPanelInGame.activeSelf || help.help_Text.gameObject.activeSelf);
    }

    [Fact]
    public void ShopSellsSpecialRingsForFiftyAndRingPacksOnlyWhenPaid()
    {
        Launch();
        Tap("shop");
        Assert.True(Scene.current.shop.shopPanel.activeSelf);
        PlayerPrefs.SetInt(GameKey.kPrefRing, 200);
        foreach (var (kind, button) in new[] { ("destroyer", Ui.dImage), ("extra", Ui.eImage), ("manipulator", Ui.mImage), ("trap", Ui.tImage) })
        {
            Tap("buy " + kind);
            Assert.Equal("7", Count(button));
        }
        // Four purchases at 50 each spend all 200 rings, and each raises its count from 2 to 7.
        Assert.Equal("0", Game.ringText.text);

        Tap("buy rings 0");
        // Without a paid answer the pack adds nothing.
        Assert.Equal("0", Game.ringText.text);
        IPController.answerPaid = true;
        Tap("buy rings 0");
        IPController.answerPaid = false;
        // The paid pack 0 brings the rings from 0 to 99.
        Assert.Equal((99, "99"), (Game.ring, Game.ringText.text));

        Tap("shop close");
        Assert.False(Scene.current.shop.shopPanel.activeSelf);
    }

    [Fact]
    public void SoundToggleIsSavedShownAndSilences()
    {
        Launch();
        // Turning sound off prints no tap sound, and later taps stay silent.
        Assert.DoesNotContain("sound:", Tap("sound"));
        Assert.Equal("off", Scene.current.sound.button.sprite.name);
        Assert.DoesNotContain("sound:", Tap("single"));

        Tap("restart");
        // The off setting is saved and shown again after the restart.
        Assert.Equal("off", Scene.current.sound.button.sprite.name);
        Assert.Contains("sound: tap", Tap("sound"));
        Assert.Equal("on", Scene.current.sound.button.sprite.name);
    }

    [Fact]
    public void RestartBuildsTheSceneAgainOnTheMenu()
    {
        StartGame("row");
        PlaceAt(0);
        Scene before = Scene.current;
        Tap("restart");
        Assert.NotSame(before, Scene.current);
        Assert.True(Shown(Ui.menuPanel) && !Shown(Ui.boardPanel));
        // The ring spent on the placement is kept, and the restart counts as a second launch.
        Assert.Equal(("34", 2), (Game.ringText.text, PlayerPrefs.GetInt(GameKey.kPrefTotalGameCounter)));
        Assert.Empty(Game.dots);
    }

    [Fact]
    public void ScreenshotKeyWritesNumberedFilesAtTheScreensScale()
    {
        // Screenshots are written by relative file name, so a temporary folder becomes the current
        // directory.
        string folder = Directory.CreateTempSubdirectory().FullName, back = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        try
        {
            Launch();
            foreach (var (width, file, scale) in new[] { (414, "screenshot1.png", 3), (512, "screenshot2.png", 4), (100, "screenshot3.png", 1) })
            {
                Screen.width = width;
                // One frame is enough for the key press to write the file.
                Tap("key e", Scene.Frame);
                byte[] png = File.ReadAllBytes(file);
                // The image width is read from bytes 16 to 19 of the PNG, the big-endian width
                // field of the IHDR chunk, and must equal the screen width times the expected
                // scale.
                Assert.Equal(width * scale, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            }
        }
        finally
        {
            // Screen.width is static, so it is reset for the other tests.
            Screen.width = 414;
            Directory.SetCurrentDirectory(back);
            Directory.Delete(folder, true);
        }
    }
}
