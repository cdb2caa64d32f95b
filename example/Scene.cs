// The host's part of scene 0: what the scene file would hold, built in code with each inspector
// field wired, the taps that its buttons deliver, and the screen shown as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each load of scene 0 builds one Scene. Launch registers the constructor as the scene's builder,
/// and the builder stores the new instance in current. The engine runs the builder with loading
/// set, so Refresh does nothing while the fields are wired. Awake and OnEnable run only after the
/// constructor returns, when LoadScene applies every object, so each script sees a fully wired
/// scene.
/// </summary>
public class Scene
{
    /// <summary>
    /// Seconds per engine step. Run(3) adds 0.05f until it reaches 3, which is about 60 steps;
    /// float rounding can add one more.
    /// </summary>
    public const float Frame = 0.05f;
    /// <summary>
    /// The commands that Tap accepts. In "dot N [P]", N is an index into game.dots and P is the
    /// player number passed to OnDotClick, 0 when left out.
    /// </summary>
    public const string Usage = "commands: single | two | multi | row | column | advance | next | roll | dot N [P] | destroyer | extra | manipulator | trap | shop | shop close | buy destroyer|extra|manipulator|trap | buy rings N | watch | ok | sound | share | leaderboard | restart | key e | quit";

    /// <summary>The scene as last built; RestartGame builds it again.</summary>
    public static Scene current;
    /// <summary>The inspector's choice of GameManager.Test.</summary>
    public static bool testMode;

    public GameManager game;
    public UiManager ui;
    public Help help;
    public Shop shop;
    public SoundController sound;
    /// <summary>
    /// Root panels that Tap and Show check with activeSelf to decide what is on the screen.
    /// </summary>
    public GameObject menu, board;

    /// <summary>A launch: the prefs of this launch (a file, or null for memory only), then scene 0 and its first frame.</summary>
    public static Scene Launch(string prefsFile)
    {
        // Open clears the values of any earlier launch before the scene is built. Awake and Start,
        // which run after this, then read only this launch's prefs.
        PlayerPrefs.Open(prefsFile);
        // The scenes list is static, so the builder is registered only on the first Launch, and
        // any later Launch in the same process reuses build index 0.
        if (Engine.scenes.Count == 0) Engine.scenes.Add(() => current = new Scene());
        // LoadScene removes the previous scene's objects and runs the builder. It then activates
        // the new objects, which calls Awake and OnEnable.
        SceneManager.LoadScene(0);
        // Start is sent only from Engine.Step, so this first frame is what starts the scripts
        // before the screen is shown.
        Engine.Step(Frame);
        return current;
    }

    /// <summary>Steps the frames of that many seconds, so that turns, timers and animations finish.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Frame) Engine.Step(Frame);
    }

    /// <summary>
    /// Names run from from to to inclusive. Sprites("dot", 2, 12) gives 11 sprites, dot2 to dot12,
    /// so element i is named dot(i+2).
    /// </summary>
    static Sprite[] Sprites(string name, int from, int to) =>
        Enumerable.Range(from, to - from + 1).Select(i => new Sprite { name = name + i }).ToArray();

    /// <summary>
    /// Every node gets a RectTransform, so any of them can be cast to RectTransform. A node made
    /// with active false gets no Awake until something activates it.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Node(name, parent, active).AddComponent<T>();

    Scene()
    {
        Transform canvas = Node("Canvas", null).transform;

        // The managers come first, so GameManager starts before UiManager reads the counts.
        game = Add<GameManager>("GameManager", null);
        ui = Add<UiManager>("UiManager", null);
        help = Add<Help>("Help", null);
        shop = Add<Shop>("Shop", null);
        sound = Add<SoundController>("SoundController", null);
        sound.gameObject.AddComponent<AudioSource>();
        Add<TakeScreenShot>("ScreenShot", null);

        menu = Node("Menu", canvas);
        // The pop-ups start hidden, and Tap accepts their buttons only while they are shown.
        GameObject popUp = Node("ModePopUp", canvas, false), rewardPopUp = Node("RewardVideoPopUp", canvas, false);
        GameObject insufficientPopUp = Node("InsufficientRingPopUp", canvas, false);
        board = Node("Board", canvas);
        // The pop-ups and the shop panel get their IPTweener here, on the same object.
        foreach (GameObject g in new[] { popUp, rewardPopUp, insufficientPopUp }) g.AddComponent<IPTweener>();

        // The dot prefab: Dot, its child 0 with the number, whose child 0 is the ring, whose child 0 the flying ring.
        GameObject dotPrefab = Node("Dot", null);
        dotPrefab.AddComponent<Dot>();
        GameObject number = Node("Number", dotPrefab.transform);
        number.AddComponent<Image>();
        number.AddComponent<Text>();
        // The outline starts off. Lit treats an enabled outline as a highlighted cell.
        number.AddComponent<Outline>().enabled = false;
        Image ring = Add<Image>("Ring", number.transform);
        // A disabled ring marks an empty cell, which Show prints as ".".
        ring.enabled = false;
        Add<Image>("FlyingRing", ring.transform, false);

        // This is set before any Awake or Start runs, because the builder runs while loading.
        game.Test = testMode;
        game.uiManager = ui;
        game.help = help;
        game.dotImage = Sprites("dot", 2, 12);
        game.dotImageBorder = Sprites("border", 2, 12);
        game.dotPanel = (RectTransform)Node("DotPanel", board.transform).transform;
        game.dotPrefab = (RectTransform)dotPrefab.transform;
        game.dots = new List<Dot>();
        game.highlightedDots = new List<Dot>();
        game.diceText = Node("Dice", board.transform).transform;
        // The order of these children is fixed: Show's Die(0) to Die(3) read them by child index
        // as your two dice, then the AI's two.
        foreach (string die in new[] { "You1", "You2", "Ai1", "Ai2" }) Add<Image>(die, game.diceText);
        Transform turn = Node("Turn", board.transform).transform;
        Add<Image>("TurnColour", turn);
        game.playerTurnDisplayText = Add<Text>("TurnText", turn);
        game.diceSR = Sprites("dice", 1, 6);
        // Show maps ring sprite names to marks: ring0 to X, ring1 to O, and any other sprite (trap
        // here) to t.
        game.pColor = new[] { new Sprite { name = "ring0" }, new Sprite { name = "ring1" }, new Sprite { name = "trap" } };
        game.ringText = Add<Text>("Rings", canvas);
        // Show prints "AI is thinking..." whenever this node is active.
        game.thinkingText = Node("Thinking", board.transform, false).transform;
        game.destroyerBlast = Add<CharacterAnimation>("Blast", board.transform, false);
        game.destroyerBlast.gameObject.AddComponent<Image>();
        game.destroyerBlast.spritesLiveIcon = Sprites("live", 1, 4);
        game.destroyerBlast.spritesBlastIcon = Sprites("blast", 1, 4);
        game.destroyerBlast.spriteAnimSpeed = 0.1f;
        game.destroyerBlast.needKill = true;

        // The win panel: its content, children 4 and 5, comes a moment after the panel.
        game.winPanel = Node("WinPanel", canvas, false);
        // The win panel's children by index are Frame 0, Result 1, Best 2, Restart 3, Share 4 and
        // Leaderboard 5. Share and Leaderboard, children 4 and 5, start hidden.
        Node("Frame", game.winPanel.transform);
        game.playerWinText = Add<Text>("Result", game.winPanel.transform);
        ui.bestTextAtWinPanel = Add<Text>("Best", game.winPanel.transform);
        Node("Restart", game.winPanel.transform);
        Node("Share", game.winPanel.transform, false);
        Node("Leaderboard", game.winPanel.transform, false);

        ui.menuPanel = menu.transform;
        ui.bestText = Add<Text>("Best", menu.transform);
        ui.popUp = popUp.transform;
        ui.boardPanel = board.transform;
        ui.titleTextAtGame = Add<Image>("Title", board.transform);
        // The three title sprites are named after Mode's members, in the same order as the enum.
        ui.titleAtGame = new[] { new Sprite { name = "Row" }, new Sprite { name = "Coloum" }, new Sprite { name = "Advance" } };
        ui.rewardVideoPopUp = rewardPopUp.transform;
        ui.insufficientRingPopUp = insufficientPopUp.transform;
        Transform specials = Node("SpecialRings", board.transform).transform;
        // Each special button has the Icon as child 0 and the Count text as child 1. Show's Count
        // reads child 1, so the order of these two Add calls matters.
        Image[] buttons = new[] { "Destroyer", "Extra", "Manipulator", "Trap" }.Select(name =>
        {
            Image button = Add<Image>(name, specials);
            Add<Image>("Icon", button.transform);
            Add<Text>("Count", button.transform);
            return button;
        }).ToArray();
        (ui.dImage, ui.eImage, ui.mImage, ui.tImage) = (buttons[0], buttons[1], buttons[2], buttons[3]);
        ui.ringDestination = (RectTransform)Node("RingDestination", canvas).transform;
        // The fixed point that ring animations fly to.
        ui.ringDestination.position = new Vector3(300, 700, 0);

        help.help_panel = Node("HelpPanel", canvas);
        help.container = (RectTransform)Node("Container", help.help_panel.transform).transform;
        // Show counts the pages whose anchoredPosition.x is below zero to find the page in view.
        // With two pages moved left, it prints page 3.
        help.content = Enumerable.Range(1, 3).Select(i => (RectTransform)Node("Page" + i, help.container).transform).ToArray();
        Node("Title", help.help_panel.transform);
        Node("Dim", help.help_panel.transform);
        // NextButton is child 3 of the help panel, after Container, Title and Dim. Show reads its
        // sprite with GetChild(3), so adding a child before it changes what Show reads.
        Add<Image>("NextButton", help.help_panel.transform);
        (help.close, help.next) = (new Sprite { name = "close" }, new Sprite { name = "next" });
        help.helpPanelInGame = Node("HelpInGame", canvas, false);
        help.helpPanelInGame.AddComponent<Image>();
        help.help_Text = Add<Text>("HelpText", canvas, false);
        help.hand = Node("Hand", canvas, false);
        // The same transform that holds the four special buttons.
        help.ringAbilityPanel = specials;

        shop.shopPanel = Node("ShopPanel", canvas);
        shop.shopPanel.AddComponent<IPTweener>();

        sound.button = Add<Image>("SoundButton", canvas);
        (sound.soundOnIcon, sound.soundOffIcon) = (new Sprite { name = "on" }, new Sprite { name = "off" });
        (sound.tap, sound.giftOpen, sound.dice, sound.ring) = (Clip("tap"), Clip("gift open"), Clip("dice"), Clip("ring"));
        (sound.blast, sound.win, sound.fail, sound.popUp) = (Clip("blast"), Clip("win"), Clip("fail"), Clip("pop-up"));
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Delivers one typed command as its button would; false for an unknown command or a bad cell.
    /// A button on a panel that is not shown can't be tapped.
    /// </summary>
    public bool Tap(string command)
    {
        // Empty entries are dropped, so "  buy   extra " is read as "buy extra".
        string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Board commands count only while the board is active in the hierarchy and the win panel
        // is hidden.
        bool playing = board.activeInHierarchy && !game.winPanel.activeSelf;
        // At most two words are matched here. A known one-word command with extra words, such as
        // "roll 2", matches no case, fails the dot check below and returns false.
        switch (string.Join(" ", w.Take(2)))
        {
            // Each case passes the button's visibility and its handler to On, which calls the
            // handler only when the button is shown.
            case "single": return On(menu.activeSelf, ui.SinglePlayer);
            case "two": return On(menu.activeSelf, ui.TwoPlayer);
            case "multi": return On(menu.activeSelf, ui.MultiPlayer);
            case "row": return On(ui.popUp.gameObject.activeSelf, ui.Row);
            case "column": return On(ui.popUp.gameObject.activeSelf, ui.Coloum);
            case "advance": return On(ui.popUp.gameObject.activeSelf, ui.Advance);
            case "next": return On(help.help_panel.activeSelf, help.Next);
            case "roll": return On(playing, game.RollDice);
            case "destroyer": return On(playing, ui.DestroyerRing);
            case "extra": return On(playing, ui.ExtraRing);
            case "manipulator": return On(playing, ui.Manipulator);
            case "trap": return On(playing, ui.Trap);
            case "shop": return On(menu.activeSelf, shop.ShopPanelOpen);
            case "shop close": return On(shop.shopPanel.activeSelf, shop.ShopPanelHide);
            case "buy destroyer": return On(shop.shopPanel.activeSelf, shop.BuyDestroyer);
            case "buy extra": return On(shop.shopPanel.activeSelf, shop.BuyExtra);
            case "buy manipulator": return On(shop.shopPanel.activeSelf, shop.BuyManipulator);
            case "buy trap": return On(shop.shopPanel.activeSelf, shop.BuyTrap);
            case "watch": return On(ui.rewardVideoPopUp.gameObject.activeSelf, ui.WatchRewardVideo);
            case "ok": return On(ui.insufficientRingPopUp.gameObject.activeSelf, ui.HideInsufficientRingPopUp);
            case "sound": return On(true, sound.ChangeSound);
            case "share": return On(true, ui.Share);
            case "leaderboard": return On(true, ui.GameCenter);
            case "restart": return On(true, ui.RestartGame);
            // Input's keys are cleared at the end of every Step. The press lasts only for the next
            // frame, which the host's Run then steps.
            case "key e": return On(true, () => Input.Press("e"));
        }
        int index = -1, player = 0;
        // "buy rings" with a word that is not an integer falls through to the dot check below.
        // There w[0] is not "dot", so the command returns false.
        if (w.Length == 3 && w[0] == "buy" && w[1] == "rings" && int.TryParse(w[2], out index))
            return On(shop.shopPanel.activeSelf, () => shop.BuyRings(index));
        // The cell index must lie within game.dots, and an optional third word must parse as the
        // player. With 42 dots, "dot 41 1" taps cell 41 as player 1, while "dot 42" or "dot 3 x"
        // returns false.
        if (w.Length < 2 || w.Length > 3 || w[0] != "dot" || !int.TryParse(w[1], out index) || index < 0 || index >= game.dots.Count
            || (w.Length == 3 && !int.TryParse(w[2], out player)))
            return false;
        // Player 0 is a person's tap; AI.AiTurn calls OnDotClick(1) for the computer's turn.
        return On(playing, () => game.dots[index].OnDotClick(player));
    }

    /// <summary>
    /// This returns true even when the button is hidden, so the host prints the notice and the
    /// screen instead of the usage text.
    /// </summary>
    static bool On(bool shown, Action tap)
    {
        if (shown) tap();
        else Console.WriteLine("That button is not on the screen now.");
        return true;
    }

    /// <summary>A cell is lit by its outline or by the border sprite.</summary>
    public static bool Lit(Dot d) => d.GetComponentInChildren<Outline>().enabled
        || d.transform.GetChild(0).GetComponent<Image>().sprite?.name.StartsWith("border") == true;

    /// <summary>The screen as text: panels, texts, dice and the board.</summary>
    public string Show()
    {
        var s = new StringBuilder();
        // Child 1 of a special button is its Count text, as built in the constructor.
        string Count(Image button) => button.transform.GetChild(1).GetComponent<Text>().text;
        string Die(int i)
        {
            Image die = game.diceText.GetChild(i).GetComponent<Image>();
            // A die with alpha 0 is hidden and shows "-". Otherwise the first four letters of its
            // sprite's name are cut off, so dice4 shows "4"; a die with no sprite shows "?".
            return die.color.a == 0 ? "-" : die.sprite?.name.Substring(4) ?? "?";
        }
        // Panels are listed by activeSelf, so a panel whose parent is hidden still shows up here.
        var shown = new (GameObject panel, string name)[]
        {
            (menu, "menu"), (ui.popUp.gameObject, "mode pop-up"), (ui.rewardVideoPopUp.gameObject, "reward-video pop-up"),
            (ui.insufficientRingPopUp.gameObject, "insufficient-ring pop-up"), (shop.shopPanel, "shop"), (board, "board"),
        }.Where(p => p.panel.activeSelf).Select(p => p.name);
        s.AppendLine("[" + string.Join(", ", shown) + "]  rings " + game.ringText.text + "  " + ui.bestText.text
            + "  specials: destroyer " + Count(ui.dImage) + ", extra " + Count(ui.eImage) + ", manipulator " + Count(ui.mImage)
            + ", trap " + Count(ui.tImage) + "  sound " + sound.button.sprite.name);
        if (help.help_panel.activeSelf)
            s.AppendLine("how to play: page " + (1 + help.content.Count(page => page.anchoredPosition.x < 0)) + " of 3, button " + (help.help_panel.transform.GetChild(3).GetComponent<Image>().sprite?.name ?? "next"));
        if (board.activeSelf)
        {
            // The buttons start white, so a red value below 1 means a handler has tinted the
            // button, for example to grey at 0.5.
            string selected = string.Join("", new[] { ui.dImage, ui.eImage, ui.mImage, ui.tImage }.Where(b => b.color.r < 1).Select(b => ", selected " + b.name));
            s.AppendLine(ui.titleTextAtGame.sprite?.name + "  turn " + game.playerTurnDisplayText.text + "  dice: you " + Die(0) + " " + Die(1)
                + ", ai " + Die(2) + " " + Die(3) + selected + (game.thinkingText.gameObject.activeSelf ? "  AI is thinking..." : "")
                + (game.destroyerBlast.gameObject.activeSelf ? "  BLAST!" : ""));
            for (int i = 0; i < game.dots.Count; i++)
            {
                Dot d = game.dots[i];
                // The Ring is child 0 of the Number, which is child 0 of the Dot, following the
                // prefab built in the constructor.
                Image ring = d.transform.GetChild(0).GetChild(0).GetComponent<Image>();
                string mark = !ring.enabled ? "." : ring.sprite.name == "ring0" ? "X" : ring.sprite.name == "ring1" ? "O" : "t";
                // Seven cells make a row, and each row starts with the index of its first cell, so
                // cell 7 begins "   7:". A board whose count is not a multiple of 7 leaves its
                // last row without a line break.
                s.Append((i % 7 == 0 ? $"{i,4}:" : "") + $"{d.number,4}{mark}{(Lit(d) ? "*" : " ")}" + (i % 7 == 6 ? "\n" : ""));
            }
        }
        if (help.helpPanelInGame.activeSelf)
            s.AppendLine("tutorial: " + (help.help_Text.gameObject.activeSelf ? help.help_Text.text : "") + (help.hand.activeSelf ? " (a hand points at the dice)" : ""));
        if (game.winPanel.activeSelf)
            s.AppendLine("win panel: " + game.playerWinText.text + ", best " + ui.bestTextAtWinPanel.text + ", shows "
                + string.Join(" ", Enumerable.Range(0, game.winPanel.transform.childCount).Select(game.winPanel.transform.GetChild)
                    .Where(c => c.gameObject.activeSelf && c.GetComponent<Dot>() == null).Select(c => c.gameObject.name)));
        return s.ToString();
    }
}
