/*
 * Runs one board game on a singleton: it builds a grid of numbered cells, alternates turns between
 * the human (player 0) and the other side (player 1), rolls two dice and highlights the free cells
 * whose number equals the total. LoadGame creates the cells, and a deferred AddDotImage then calls
 * ChangeTurn, which starts the turn cycle. On the AI side's turn, ChangeTurn calls RollDice at
 * once, and RollDice hands the highlighted cells to the AI. Ring currency lives in PlayerPrefs and
 * is mirrored in the ring field and on-screen text. WinGame pays out rings for claimed cells and
 * opens the result panel in timed steps.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies remove their own component, so other classes such as
    /// Help reach the game through this field.
    /// </summary>
    public static GameManager instance = null;

    public bool Test;
    public AI ai;
    public UiManager uiManager;
    public Help help;
    public Mode mode;
    public RingType ringType;
    public bool isImage;

    public Sprite[] dotImage;
    public Sprite[] dotImageBorder;
    public RectTransform dotPanel;
    public RectTransform dotPrefab;
    /// <summary>
    /// Every cell created by LoadGame, in creation order; each cell's seq equals its index in this
    /// list.
    /// </summary>
    public List<Dot> dots;
    /// <summary>
    /// Cells currently marked for the rolled total; HighLightDiceNoOnBoard fills and empties it,
    /// and it is passed to the AI and copied by the dice tutorial.
    /// </summary>
    public List<Dot> highlightedDots;

    /// <summary>
    /// How many cells of each number GetRandomNumberForDots has handed out so far; the caps it
    /// checks against these limit how often each number can appear.
    /// </summary>
    [System.NonSerialized]
    public int two, three, four, five, six, seven, eight, nine, ten, eleven, twelve;

    /// <summary>
    /// The last dice total; HighLightDiceNoOnBoard compares cells against it.
    /// </summary>
    public int diceNo;
    /// <summary>
    /// The two faces behind diceNo are stored apart so UpdateDice can choose a sprite for each die.
    /// </summary>
    private int dice_1;
    private int dice_2;
    public Transform diceText;
    public Text playerTurnDisplayText;
    public Sprite[] diceSR;

    /// <summary>
    /// Gate that lets RollDice run only once per turn; ChangeTurn opens it and RollDice closes it.
    /// </summary>
    private bool rollDiceAvailable;
    public GameObject winPanel;
    public Text playerWinText;
    public Sprite[] pColor;
    /// <summary>
    /// Static, so the count of result panels shown carries across scene loads within one run of the
    /// app.
    /// </summary>
    static int adCounter = 0;

    public bool isStartGame;

    public bool isAi;
    /// <summary>
    /// In-memory copy of the ring count saved in PlayerPrefs; only AddRing writes it.
    /// </summary>
    public int ring;
    public Text ringText;
    public Transform thinkingText;
    /// <summary>
    /// Starts at 1 so that the first ChangeTurn flips it to 0 and the human moves first.
    /// </summary>
    private int currentPlayer = 1;
    public int CurrentPlayer
    {
        get { return currentPlayer; }
        set
        {
            currentPlayer = value;
        }
    }

    public CharacterAnimation destroyerBlast;
    /// <summary>
    /// In Test mode every saved preference is wiped, so Start then takes its first-launch branch
    /// and adds 35 rings on top of the 0 set here.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            if (Test)
            {
                PlayerPrefs.DeleteAll();
                AddRing(0);
                PlayerPrefs.SetInt(GameKey.kPrefDestroyerRing, 50);
                PlayerPrefs.SetInt(GameKey.kPrefExtraRing, 50);
                PlayerPrefs.SetInt(GameKey.kPrefManipulaterRing, 50);
                PlayerPrefs.SetInt(GameKey.kPrefTrapRing, 50);
            }
        }
        else
        {
            // Destroys only this component, not its GameObject, so the singleton keeps a single
            // GameManager.
            Destroy(this);
        }

    }

    private void Start()
    {
        // The first launch grants 35 rings and 2 of each special ring (test mode keeps the 50 set in
        // Awake); later launches just reload the saved count.
        if (!PlayerPrefsX.GetBool(GameKey.kPrefFirstOpenGame, false))
        {
            PlayerPrefsX.SetBool(GameKey.kPrefFirstOpenGame, true);
            AddRing(35);
            if (!Test)
            {
                PlayerPrefs.SetInt(GameKey.kPrefDestroyerRing, 2);
                PlayerPrefs.SetInt(GameKey.kPrefExtraRing, 2);
                PlayerPrefs.SetInt(GameKey.kPrefManipulaterRing, 2);
                PlayerPrefs.SetInt(GameKey.kPrefTrapRing, 2);
            }
        }
        else
        {
            AddRing(0);
        }
        // Counts launches; Help.ShowHelpInGame reads this value and shows the dice tutorial only
        // when it is 1 and the special-ring tutorial only when it is 2.
        int val = (PlayerPrefs.GetInt(GameKey.kPrefTotalGameCounter, 0));
        val++;
        PlayerPrefs.SetInt(GameKey.kPrefTotalGameCounter, val);
    }

    /// <summary>
    /// Makes row × 7 cells (row 6 gives 42), each with a number from 2 to 12.
    /// GetRandomNumberForDots caps how often each number appears, so the allowed rows are bounded:
    /// at most 49 cells in Advance mode and 42 otherwise.
    /// </summary>
    public void LoadGame(int row)
    {
        #region FrameGenerate with number
        for (int i = 0; i < row * 7; i++)
        {
            var dot = Instantiate(dotPrefab, Vector3.zero, Quaternion.identity);
            Dot d = dot.GetComponent<Dot>();
            dot.parent = dotPanel;
            dot.localScale = Vector3.one;
            d.seq = i;
            dots.Add(d);
            int num = GetRandomNumberForDots();
            d.number = num;
            if (!isImage)
            {
                dot.GetChild(0).GetComponent<Text>().text = num.ToString();
            }
            else
            {
                // In image mode the number labels are removed, both on the cells and on the dice
                // display, because sprites show the values instead.
                Destroy(dot.GetChild(0).gameObject.GetComponent<Text>());
                Destroy(diceText.GetComponent<Text>());
            }
        }
        #endregion

        // The first turn begins 0.05 s later, inside AddDotImage, not during this call.
        Invoke("AddDotImage",0.05f);
        if (isAi)
        {
            // In AI mode the opponent is a new GameObject named "AI" holding an AI component,
            // which RollDice later calls on player 1's turn.
            GameObject emptyGameobject = new GameObject();
            emptyGameobject.name = "AI";
            emptyGameobject.AddComponent<AI>();
            ai = emptyGameobject.GetComponent<AI>();
        }
    }

    /// <summary>
    /// Gives each cell the sprite for its number; number − 2 maps the values 2..12 to array slots
    /// 0..10. It then starts play by calling ChangeTurn.
    /// </summary>
    void AddDotImage()
    {
        if (isImage)
        {
            foreach (var item in dots)
            {
                Image image =  item.transform.GetChild(0).GetComponent<Image>();
                image.sprite = dotImage[item.number-2];
                image.SetNativeSize();
            }
        }
        // Change the turn
        ChangeTurn();
    }

    /// <summary>
    /// Flips the turn between 0 and 1, updates the turn label and colour, and reopens the roll. On
    /// the AI side's turn it rolls straight away. On the human's turn it makes the two human dice
    /// blink endlessly under the tween ids dice_1 and dice_2, which RollDice kills.
    /// </summary>
    public void ChangeTurn()
    {
        currentPlayer = (currentPlayer == 0) ? 1 : 0;
        playerTurnDisplayText.transform.parent.GetChild(0).GetComponent<Image>().sprite = pColor[currentPlayer];
        if (currentPlayer == 0)
        {
            playerTurnDisplayText.text = "YOU";
        }
        else
        {
            playerTurnDisplayText.text = "AI";
            // Once player 1 has had a turn, the special-ring tutorial is allowed to show on the
            // human's next turn.
            help.isFirstTurn = false;
        }

        // Enable the roll button
        rollDiceAvailable = true;
        if (isAi && currentPlayer == 1)
        {
            diceText.GetChild(2).GetComponent<Image>().DOFade(1, 0);
            diceText.GetChild(3).GetComponent<Image>().DOFade(1, 0);
            RollDice();
        }
        else
        {
            diceText.GetChild(2).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(3).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(0).GetComponent<Image>().DOFade(1, 0);
            diceText.GetChild(1).GetComponent<Image>().DOFade(1, 0);
            diceText.GetChild(0).GetComponent<Image>().DOFade(0.2f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId("dice_1");
            diceText.GetChild(1).GetComponent<Image>().DOFade(0.2f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId("dice_2");
            // Help.ShowHelpInGame decides from the launch count which tutorial, if any, actually
            // appears.
            if (!help.isDiceHelpComplete || !help.isSpecialRingHelpComplete)
            {
                help.ShowHelpInGame();
            }
        }
    }

    /// <summary>
    /// Does nothing until ChangeTurn has reopened the roll, so repeated taps roll only once per
    /// turn. It stops the blinking, fixes the dice at full opacity, rolls, and highlights the
    /// matching cells. It then passes those cells to the AI or moves the dice tutorial on to its
    /// next step.
    /// </summary>
    public void RollDice()
    {
        if (rollDiceAvailable)
        {
            if (currentPlayer == 0)
                SoundController.instance.Dice();
            rollDiceAvailable = false;
            DOTween.Kill("dice_1", false);
            DOTween.Kill("dice_2", false);
            diceText.GetChild(0).GetComponent<Image>().DOFade(1, 0);
            diceText.GetChild(1).GetComponent<Image>().DOFade(1, 0);
            UpdateDice(GetRandomNumberForDice());
            HighLightDiceNoOnBoard(true);
            if (isAi && currentPlayer == 1)
            {
                ai.AiTurn(highlightedDots);
            }
            else if(help.isHelpOn && !help.isDiceHelpComplete)
            {
                help.AfterDiceClick();
            }
        }
    }

    /// <summary>
    /// Dice sprites come from dice_1 and dice_2, not from the argument, so they show the faces of
    /// the last GetRandomNumberForDice call. The human's dice are children 0 and 1, the other
    /// side's are 2 and 3, and the unused pair is hidden. Face n uses diceSR[n − 1].
    /// </summary>
    public void UpdateDice(int _DiceNo)
    {
        // Set the images
        diceNo = _DiceNo;
        if (currentPlayer == 0)
        {
            diceText.GetChild(2).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(3).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(0).GetComponent<Image>().sprite = diceSR[dice_1 - 1];
            diceText.GetChild(1).GetComponent<Image>().sprite = diceSR[dice_2 - 1];
        }
        else
        {
            diceText.GetChild(0).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(1).GetComponent<Image>().DOFade(0, 0);
            diceText.GetChild(2).GetComponent<Image>().sprite = diceSR[dice_1 - 1];
            diceText.GetChild(3).GetComponent<Image>().sprite = diceSR[dice_2 - 1];
        }
    }

    /// <summary>
    /// Rerolls two six-sided dice until their sum equals the number of at least one Untagged cell,
    /// so every returned total has a legal move. For example, if only cells numbered 4 and 9 are
    /// free, a roll of 3+3=6 is thrown again, while 5+4=9 is returned.
    /// </summary>
    int GetRandomNumberForDice()
    {
        int total;
        do
        {
            dice_1 = Random.Range(1, 7);
            dice_2 = Random.Range(1, 7);
            total = dice_1 + dice_2;
            bool isMatch = false;
            foreach (var item in dots)
            {
                if (item.CompareTag("Untagged") && total == item.number)
                {
                    // This dot is available and matches the roll
                    isMatch = true;
                    break;
                }
            }

            if (isMatch)
                break;

        } while (true);

        return total;
    }

    /// <summary>
    /// With true, marks every free cell whose number equals diceNo, using an outline in number mode
    /// or the bordered sprite in image mode, and adds it to highlightedDots. With false, it unmarks
    /// and removes every cell with that number, whatever its tag.
    /// </summary>
    public void HighLightDiceNoOnBoard(bool isFocus)
    {
        if (isFocus)
        {
            foreach (var item in dots)
            {
                if (item.number == diceNo && item.CompareTag("Untagged"))
                {
                    if (!isImage)
                    {
                        item.GetComponentInChildren<Outline>().enabled = true;
                        highlightedDots.Add(item);
                    }
                    else
                    {
                        item.transform.GetChild(0).GetComponent<Image>().sprite = dotImageBorder[diceNo - 2];
                        highlightedDots.Add(item);
                    }
                }
            }
        }
        else
        {
            foreach (var item in dots)
            {
                if (item.number == diceNo)
                {
                    if (!isImage)
                    {
                        item.GetComponentInChildren<Outline>().enabled = false;
                        highlightedDots.Remove(item);
                    }
                    else
                    {
                        item.transform.GetChild(0).GetComponent<Image>().sprite = dotImage[diceNo - 2];
                        highlightedDots.Remove(item);
                    }
                    
                }

            }
        }
    }

    /// <summary>
    /// In this branch CurrentPlayer 0 is the human. The human is paid one ring for each cell that
    /// is no longer Untagged, with a ring icon flying to the counter for each. For example, 9
    /// claimed cells add 9 rings. The 0.8 s delay lets the 0.7 s flight end before the panel opens.
    /// </summary>
    public void WinGame()
    {
        if (CurrentPlayer == 0)
        {
            playerWinText.text = "You Win";

            int assignRingCount = 0;
            foreach (var item in dots)
            {
                if (!item.CompareTag("Untagged"))
                {
                        Image ring = item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                        ring.gameObject.SetActive(true);
                        ring.transform.DOMove(uiManager.ringDestination.transform.position, 0.7f).SetEase(Ease.InOutExpo);
                        ring.DOFade(0f, 0.65f).SetEase(Ease.Linear);
                        assignRingCount++;
                }
            }

            AddRing(assignRingCount);
            Timer.Schedule(this, 0.8f, () => { WinPanelTrue(); });
            SoundController.instance.Win();
            uiManager.ReportWinCountToLeaderboard();
        }
        else
        {
            playerWinText.text = "You Failed";
            Timer.Schedule(this, 0.1f, () => { WinPanelTrue(); });
            SoundController.instance.Fail();
        }
    }

    /// <summary>
    /// An interstitial ad is shown at most on every second result panel, and only when one is
    /// loaded. The counter keeps rising until an ad is actually shown. The panel's remaining
    /// controls appear one second after the panel opens.
    /// </summary>
    void WinPanelTrue()
    {
        adCounter++;
        if (GoogleMobileAdController.Instance.HasInterstitialAD() && adCounter >= 2)
        {
            adCounter = 0;
            GoogleMobileAdController.Instance.ShowInterstitial();
        }
        winPanel.SetActive(true);
        Timer.Schedule(this, 1f, () => { WinPanelContent(); });
    }
    void WinPanelContent() 
    {
        // The winning cells' copies stand first among the panel's children, so they are skipped.
        int copies = winPanel.GetComponentsInChildren<Dot>().Length;
        winPanel.transform.GetChild(copies + 4).gameObject.SetActive(true);
        winPanel.transform.GetChild(copies + 5).gameObject.SetActive(true);
        RateMyGame.instance.AskForReview();
    }

    /// <summary>
    /// Adds the amount to the saved total and then refreshes both the field and the label.
    /// AddRing(0) therefore just reloads the saved count, and a negative amount spends rings.
    /// </summary>
    public void AddRing(int _ring)
    {
        int r = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);
        _ring += r;
        PlayerPrefs.SetInt(GameKey.kPrefRing, _ring);
        ring = _ring;
        ringText.text = _ring.ToString();
    }

    /// <summary>
    /// Needs ring ≥ (row / 2) × 7 with integer division. For example, rows 6 and 7 both need 21
    /// rings, and row 1 needs none.
    /// </summary>
    public bool CheckSufficientRing(int _Row)
    {
        bool isSufficient = false;
        if (ring < ((_Row / 2) * 7))
        {
            isSufficient = false;
        }
        else
        {
            isSufficient = true;
        }

        return isSufficient;
    }

    /// <summary>
    /// Draws 2..12 until the number is below its cap, then counts it. A continue inside the switch
    /// jumps to the loop's while (true) test and draws again. The break after the switch ends the
    /// loop once a draw is accepted.
    /// </summary>
    int GetRandomNumberForDots()
    {
        int num;
        do
        {
            num = Random.Range(2, 13);
            if (mode == Mode.Advance)
            {
                // Advance caps: 2, 3, 4, 10, 11 and 12 may appear 4 times each, and 5 through 9
                // may appear 5 times each (a cap of ≤ 4 allows five), for 49 in all.
                switch (num)
                {
                    case 2:
                        {
                            if (two < 4)
                            {
                                two++;
                            }
                            else continue;
                        }
                        break;
                    case 3:
                        {
                            if (three < 4)
                            {
                                three++;
                            }
                            else continue;
                        }
                        break;
                    case 4:
                        {
                            if (four < 4)
                            {
                                four++;
                            }
                            else continue;
                        }
                        break;
                    case 5:
                        {
                            if (five <= 4)
                            {
                                five++;
                            }
                            else continue;
                        }
                        break;
                    case 6:
                        {
                            if (six <= 4)
                            {
                                six++;
                            }
                            else continue;
                        }
                        break;
                    case 7:
                        {
                            if (seven <= 4)
                            {
                                seven++;
                            }
                            else continue;
                        }
                        break;
                    case 8:
                        {
                            if (eight <= 4)
                            {
                                eight++;
                            }
                            else continue;
                        }
                        break;
                    case 9:
                        {
                            if (nine <= 4)
                            {
                                nine++;
                            }
                            else continue;
                        }
                        break;
                    case 10:
                        {
                            if (ten < 4)
                            {
                                ten++;
                            }
                            else continue;
                        }
                        break;
                    case 11:
                        {
                            if (eleven < 4)
                            {
                                eleven++;
                            }
                            else continue;
                        }
                        break;
                    case 12:
                        {
                            if (twelve < 4)
                            {
                                twelve++;
                            }
                            else continue;
                        }
                        break;

                    default: break;
                }
                break;
            }
            else
            {
                // Normal caps: 2 and 12 may appear 3 times each, and 3 through 11 may appear 4
                // times each (a cap of ≤ 3 allows four), for 42 in all.
                switch (num)
                {
                    case 2:
                        {
                            if (two < 3)
                            {
                                two++;
                            }
                            else continue;
                        }
                        break;
                    case 3:
                        {
                            if (three <= 3)
                            {
                                three++;
                            }
                            else continue;
                        }
                        break;
                    case 4:
                        {
                            if (four <= 3)
                            {
                                four++;
                            }
                            else continue;
                        }
                        break;
                    case 5:
                        {
                            if (five <= 3)
                            {
                                five++;
                            }
                            else continue;
                        }
                        break;
                    case 6:
                        {
                            if (six <= 3)
                            {
                                six++;
                            }
                            else continue;
                        }
                        break;
                    case 7:
                        {
                            if (seven <= 3)
                            {
                                seven++;
                            }
                            else continue;
                        }
                        break;
                    case 8:
                        {
                            if (eight <= 3)
                            {
                                eight++;
                            }
                            else continue;
                        }
                        break;
                    case 9:
                        {
                            if (nine <= 3)
                            {
                                nine++;
                            }
                            else continue;
                        }
                        break;
                    case 10:
                        {
                            if (ten <= 3)
                            {
                                ten++;
                            }
                            else continue;
                        }
                        break;
                    case 11:
                        {
                            if (eleven <= 3)
                            {
                                eleven++;
                            }
                            else continue;
                        }
                        break;
                    case 12:
                        {
                            if (twelve < 3)
                            {
                                twelve++;
                            }
                            else continue;
                        }
                        break;

                    default: break;
                }
                break;
            }
        } while (true);

        return num;
    }

}
