/*
 * Drives the menu and in-game UI: the player-count choice, starting one of three board modes, the
 * reward-video and ring-shortage pop-ups, the four special-ring buttons, and the win counter
 * shown, shared and reported. Mode buttons check a first-play help flag and GameManager's ring
 * check before they set the mode and title and call LoadGame with a size. Special-ring buttons
 * toggle GameManager.ringType on player 0's turn and repaint the dot highlights to match. Ring
 * counts and wins are read from PlayerPrefs, so labels change only when their update methods run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UiManager : MonoBehaviour
{

    public Transform menuPanel;
    public Transform popUp;

    public Transform boardPanel;

    public Image titleTextAtGame;
    public Sprite[] titleAtGame;

    public Transform rewardVideoPopUp;

    public Image dImage;
    public Image eImage;
    public Image mImage;
    public Image tImage;

    public RectTransform ringDestination;

    public Text bestText;
    public Text bestTextAtWinPanel;

    public Transform insufficientRingPopUp;

    // Use this for initialization
    void Start()
    {
        menuPanel.gameObject.SetActive(true);
        boardPanel.gameObject.SetActive(false);

        // Fills the four special-ring counters and the best score from stored values when the
        // scene opens.
        DRTextUpdate();
        ERTextUpdate();
        MRTextUpdate();
        TRTextUpdate();

        UpdateBestText();
    }

    public void SinglePlayer()
    {
        SoundController.instance.Tap();
        // isAi is the only value the player-count buttons set. MultiPlayer sets it false, the same
        // as TwoPlayer.
        GameManager.instance.isAi = true;
        ShowPopUp();
    }

    public void TwoPlayer()
    {
        SoundController.instance.Tap();
        GameManager.instance.isAi = false;
        ShowPopUp();
    }

    public void MultiPlayer()
    {
        SoundController.instance.Tap();
        GameManager.instance.isAi = false;
        ShowPopUp();
    }

    void ShowPopUp()
    {
        SoundController.instance.PopUp();

        // Default is played on every tween while the pop-up is still inactive, and Show only after
        // it is activated.
        IPTweener[] tweeners = popUp.GetComponentsInChildren<IPTweener>();
        foreach (IPTweener tweener in tweeners)
        {
            tweener.PlayTween(TweenGroup.Default);
        }

        popUp.gameObject.SetActive(true);

        foreach (IPTweener tweener in tweeners)
        {
            tweener.PlayTween(TweenGroup.Show);
        }
    }

    public void Row()
    {
        SoundController.instance.Tap();

        // The first press of each mode only marks it as seen and opens help, and the game starts
        // on a later press. The read defaults to false, so a fresh install takes this path.
        if (PlayerPrefsX.GetBool(GameKey.kPrefFirstGameRow, false) == false)
        {
            PlayerPrefsX.SetBool(GameKey.kPrefFirstGameRow, true);
            GameManager.instance.help.ShowHelp();
            return;
        }

        // The same 6 is checked here and passed to LoadGame. When the check fails, the reward or
        // ring-shortage pop-up is shown and nothing loads.
        if (GameManager.instance.CheckSufficientRing(6) == false)
        {
            ShowRewardVideoPopUp();
            return;
        }

        GameManager.instance.mode = Mode.Row;
        // titleAtGame is indexed by mode: 0 for Row, 1 for Coloum, 2 for Advance. The array
        // therefore needs at least three sprites.
        titleTextAtGame.sprite = titleAtGame[0];
        titleTextAtGame.SetNativeSize();
        HideMenu();
        GameManager.instance.LoadGame(6);
    }

    public void Coloum()
    {
        SoundController.instance.Tap();

        if (PlayerPrefsX.GetBool(GameKey.kPrefFirstGameColumn, false) == false)
        {
            PlayerPrefsX.SetBool(GameKey.kPrefFirstGameColumn, true);
            GameManager.instance.help.ShowHelp();
            return;
        }

        if (GameManager.instance.CheckSufficientRing(6) == false)
        {
            ShowRewardVideoPopUp();
            return;
        }

        GameManager.instance.mode = Mode.Coloum;
        titleTextAtGame.sprite = titleAtGame[1];
        titleTextAtGame.SetNativeSize();
        HideMenu();
        GameManager.instance.LoadGame(6);
    }

    public void Advance()
    {
        SoundController.instance.Tap();

        if (PlayerPrefsX.GetBool(GameKey.kPrefFirstGameAdvance, false) == false)
        {
            PlayerPrefsX.SetBool(GameKey.kPrefFirstGameAdvance, true);
            GameManager.instance.help.ShowHelp();
            return;
        }

        // Advance checks and loads with 7 instead of 6.
        if (GameManager.instance.CheckSufficientRing(7) == false)
        {
            ShowRewardVideoPopUp();
            return;
        }

        GameManager.instance.mode = Mode.Advance;
        titleTextAtGame.sprite = titleAtGame[2];
        titleTextAtGame.SetNativeSize();
        GameManager.instance.LoadGame(7);
        HideMenu();
    }

    void HideMenu()
    {
        // The board is activated before the pop-ups and the menu are hidden.
        boardPanel.gameObject.SetActive(true);
        HidePopUps();
        menuPanel.gameObject.SetActive(false);
    }

    public void HidePopUps()
    {
        IPTweener[] tweeners = rewardVideoPopUp.GetComponentsInChildren<IPTweener>();
        foreach (IPTweener tweener in tweeners)
        {
            tweener.PlayTween(TweenGroup.Hide);
        }

        // The reward pop-up is deactivated 0.3 s later, which leaves its Hide tweens time to play.
        // The main pop-up has no hide tween and is deactivated at once.
        Timer.Schedule(this, 0.3f, HideRewardPopUp);

        popUp.gameObject.SetActive(false);
    }

    void HideRewardPopUp()
    {
        rewardVideoPopUp.gameObject.SetActive(false);
    }

    public void ShowRewardVideoPopUp()
    {
        popUp.gameObject.SetActive(false);

        // If a reward video is ready, the player is offered it. Otherwise only the ring-shortage
        // notice appears. The main pop-up closes in both cases.
        if (GoogleMobileAdController.Instance.HasRewardVideoAD())
        {
            rewardVideoPopUp.gameObject.SetActive(true);

            IPTweener[] tweeners = rewardVideoPopUp.GetComponentsInChildren<IPTweener>();
            foreach (IPTweener tweener in tweeners)
            {
                tweener.PlayTween(TweenGroup.Show);
            }
        }
        else
        {
            insufficientRingPopUp.gameObject.SetActive(true);

            IPTweener[] tweeners = insufficientRingPopUp.GetComponentsInChildren<IPTweener>();
            foreach (IPTweener tweener in tweeners)
            {
                tweener.PlayTween(TweenGroup.Show);
            }
        }
    }

    public void HideInsufficientRingPopUp()
    {
        IPTweener[] tweeners = insufficientRingPopUp.GetComponentsInChildren<IPTweener>();
        foreach (IPTweener tweener in tweeners)
        {
            tweener.PlayTween(TweenGroup.Hide);
        }
        // This is deactivated in the same call that starts the Hide tweens, with no delay as in
        // HidePopUps.
        insufficientRingPopUp.gameObject.SetActive(false);
    }

    public void WatchRewardVideo()
    {
        SoundController.instance.Tap();
        HidePopUps();
        // The callback grants 10 rings only when the video reports complete. An incomplete video
        // grants nothing.
        GoogleMobileAdController.Instance.ShowRewardBasedVideo((isVideoComplete) =>
        {
            if (isVideoComplete)
            {
                GameManager.instance.AddRing(10);
            }
        });
    }

    public void DestroyerRing()
    {
        // Special rings respond only on player 0's turn. On other turns the press is ignored, with
        // no tap sound.
        if (GameManager.instance.CurrentPlayer != 0)
        {
            return;
        }

        SoundController.instance.Tap();
        // Pressing the selected ring again sets it back to None. Pressing a different ring
        // switches the selection.
        GameManager.instance.ringType = GameManager.instance.ringType == RingType.Destroyer ? RingType.None : RingType.Destroyer;

        DRTextUpdate();

        // Every sibling button is reset to white, which clears the grey of a previously chosen
        // ring, so only the current one ends up greyed.
        for (int i = 0; i < dImage.transform.parent.childCount; i++)
        {
            dImage.transform.parent.GetChild(i).GetComponent<Image>().color = Color.white;
        }

        // Highlights are always cleared first and reapplied only when this ring is now selected.
        // Deselecting therefore leaves the normal highlights.
        HighLightDiceNoOnBoardForSpecialRing(false, "1");

        if (GameManager.instance.ringType == RingType.Destroyer)
        {
            dImage.color = Color.grey;
            HighLightDiceNoOnBoardForSpecialRing(true, "1");
        }

        // During the help tour, a special-ring press moves the help on while the special-ring step
        // is incomplete.
        if(GameManager.instance.help.isHelpOn == true && GameManager.instance.help.isSpecialRingHelpComplete == false)
        {
            GameManager.instance.help.AfterClickOnSpecialRingInHelp();
        }
    }

    public void DRTextUpdate()
    {
        // Child 1 of the button holds the count text. The stored value reads 0 when it is unset.
        dImage.transform.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt(GameKey.kPrefDestroyerRing, 0).ToString();
    }

    public void ExtraRing()
    {
        if (GameManager.instance.CurrentPlayer != 0)
        {
            return;
        }

        SoundController.instance.Tap();
        GameManager.instance.ringType = GameManager.instance.ringType == RingType.ExtraRing ? RingType.None : RingType.ExtraRing;

        ERTextUpdate();

        for (int i = 0; i < eImage.transform.parent.childCount; i++)
        {
            eImage.transform.parent.GetChild(i).GetComponent<Image>().color = Color.white;
        }

        // Extra and Trap rings target dots tagged Untagged, while Destroyer and Manipulator target
        // dots tagged 1.
        HighLightDiceNoOnBoardForSpecialRing(false, "Untagged");

        if (GameManager.instance.ringType == RingType.ExtraRing)
        {
            eImage.color = Color.grey;
            HighLightDiceNoOnBoardForSpecialRing(true, "Untagged");
        }

        if (GameManager.instance.help.isHelpOn == true && GameManager.instance.help.isSpecialRingHelpComplete == false)
        {
            GameManager.instance.help.AfterClickOnSpecialRingInHelp();
        }
    }

    public void ERTextUpdate()
    {
        eImage.transform.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt(GameKey.kPrefExtraRing, 0).ToString();
    }

    public void Manipulator()
    {
        if (GameManager.instance.CurrentPlayer != 0)
        {
            return;
        }

        SoundController.instance.Tap();
        GameManager.instance.ringType = GameManager.instance.ringType == RingType.Manipulator ? RingType.None : RingType.Manipulator;

        MRTextUpdate();

        for (int i = 0; i < mImage.transform.parent.childCount; i++)
        {
            mImage.transform.parent.GetChild(i).GetComponent<Image>().color = Color.white;
        }

        HighLightDiceNoOnBoardForSpecialRing(false, "1");

        if (GameManager.instance.ringType == RingType.Manipulator)
        {
            mImage.color = Color.grey;
            HighLightDiceNoOnBoardForSpecialRing(true, "1");
        }

        if (GameManager.instance.help.isHelpOn == true && GameManager.instance.help.isSpecialRingHelpComplete == false)
        {
            GameManager.instance.help.AfterClickOnSpecialRingInHelp();
        }
    }

    public void MRTextUpdate()
    {
        mImage.transform.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt(GameKey.kPrefManipulaterRing, 0).ToString();
    }

    public void Trap()
    {
        if (GameManager.instance.CurrentPlayer != 0)
        {
            return;
        }

        SoundController.instance.Tap();

        GameManager.instance.ringType = GameManager.instance.ringType == RingType.Trap ? RingType.None : RingType.Trap;

        TRTextUpdate();

        for (int i = 0; i < tImage.transform.parent.childCount; i++)
        {
            tImage.transform.parent.GetChild(i).GetComponent<Image>().color = Color.white;
        }

        HighLightDiceNoOnBoardForSpecialRing(false, "Untagged");

        if (GameManager.instance.ringType == RingType.Trap)
        {
            tImage.color = Color.grey;
            HighLightDiceNoOnBoardForSpecialRing(true, "Untagged");
        }

        if (GameManager.instance.help.isHelpOn == true && GameManager.instance.help.isSpecialRingHelpComplete == false)
        {
            GameManager.instance.help.AfterClickOnSpecialRingInHelp();
        }
    }

    public void TRTextUpdate()
    {
        tImage.transform.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt(GameKey.kPrefTrapRing, 0).ToString();
    }

    void HighLightDiceNoOnBoardForSpecialRing(bool isFocus, string _tag)
    {
        if (isFocus)
        {
            // The normal highlights are turned off before tagged dots get border sprites and join
            // highlightedDots.
            GameManager.instance.HighLightDiceNoOnBoard(false);

            foreach (Dot dot in GameManager.instance.dots)
            {
                if (dot.CompareTag(_tag))
                {
                    // The sprite arrays are indexed by dot.number - 2, so dot numbers start at 2.
                    // For example, a dot numbered 5 uses element 3.
                    dot.transform.GetChild(0).GetComponent<Image>().sprite = GameManager.instance.dotImageBorder[dot.number - 2];
                    GameManager.instance.highlightedDots.Add(dot);
                }
            }
        }
        else
        {
            // Unfocusing restores the plain sprite on every dot, not only tagged ones, and removes
            // each dot from highlightedDots. It then turns the normal highlights back on.
            foreach (Dot dot in GameManager.instance.dots)
            {
                dot.transform.GetChild(0).GetComponent<Image>().sprite = GameManager.instance.dotImage[dot.number - 2];
                GameManager.instance.highlightedDots.Remove(dot);
            }

            GameManager.instance.HighLightDiceNoOnBoard(true);
        }
    }

    public void RestartGame()
    {
        SoundController.instance.Tap();
        // Reloading scene 0 resets all scene objects. Only PlayerPrefs values carry over.
        SceneManager.LoadScene(0);
    }

    public void Share()
    {
        string message = "Hi friends, I won " + PlayerPrefs.GetInt(GameKey.kPrefWinCounter, 0).ToString() + " times in SEQUENCE 4 PUZZLES. Can you beat me? I don't think so... ";
        IPController.instance.SharingScreenshotWithMessage(message);
    }

    public void GameCenter()
    {
        IPController.instance.ShowLeaderBoard();
    }

    public void ReportWinCountToLeaderboard()
    {
        // The counter is incremented and saved before the text refresh and the report, so both get
        // the new total. For example, 4 stored wins become 5 everywhere.
        int winCounter = PlayerPrefs.GetInt(GameKey.kPrefWinCounter, 0);
        winCounter++;
        PlayerPrefs.SetInt(GameKey.kPrefWinCounter, winCounter);

        UpdateBestText();

        IPController.instance.ReportScoreToLeaderboard(winCounter);
    }

    void UpdateBestText()
    {
        // The menu label carries the "Best : " prefix, and the win panel shows the bare number.
        bestText.text = "Best : " + PlayerPrefs.GetInt(GameKey.kPrefWinCounter, 0).ToString();
        bestTextAtWinPanel.text = PlayerPrefs.GetInt(GameKey.kPrefWinCounter, 0).ToString();
    }
}
