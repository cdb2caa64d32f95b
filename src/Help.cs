/*
 * Runs the help screens and the first-games tutorials. A paged help panel slides its pages aside
 * one tap at a time. During play, GameManager calls ShowHelpInGame on the human's turn; on the
 * first launch this shows a dice tutorial, and on the second a special-ring tutorial. Each
 * tutorial fills helpPanelInGame with copies of real UI and clears them when it finishes.
 * GameManager reads isDiceHelpComplete, isSpecialRingHelpComplete and isHelpOn to decide when to
 * call in here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Help : MonoBehaviour
{

    public GameObject help_panel;
    public RectTransform container;
    /// <summary>
    /// Current page of the help panel, from 0 to 2.
    /// </summary>
    int i;

    public Sprite close, next;
    public RectTransform[] content;
    public GameObject helpPanelInGame;
    public bool isFirstTurn = true;
    public bool isHelpOn;
    public bool isDiceHelpComplete;
    public Text help_Text;
    public GameObject hand;

    public Transform ringAbilityPanel;
    public bool isSpecialRingHelpComplete;
    bool trapHelp;
    bool manipulatHelp;
    bool extraHelp;
    bool destroyHelp;
    // Use this for initialization
    void Start()
    {
        help_panel.SetActive(false);
    }

    public void ShowHelp()
    {
        help_panel.SetActive(true);
    }

    /// <summary>
    /// The first two taps each move the page at i − 1 left by 1000 units, so content needs at least
    /// two entries; the second tap also turns the button into close. The third tap hides the panel,
    /// puts every page back, and restores the next sprite.
    /// </summary>
    public void Next()
    {
        i++;
        SoundController.instance.Tap();
        if (i > 2)
        {
            i = 0;
            help_panel.SetActive(false);
            foreach (RectTransform item in content)
            {
                item.anchoredPosition = Vector2.zero;
            }
            help_panel.transform.GetChild(3).GetComponent<Image>().sprite = next;
            return;
        }
        else if (i == 2)
        {
            help_panel.transform.GetChild(3).GetComponent<Image>().sprite = close;
        }

        Vector2 pos = content[i - 1].anchoredPosition;
        pos.x += -1000;
        content[i - 1].anchoredPosition = pos;

    }

    public void ShowHelpInGame()
    {
        int gameCount = (PlayerPrefs.GetInt(GameKey.kPrefTotalGameCounter, 0));
        // Dice tutorial: the panel lets taps through to the real dice below. It shows a copy of
        // the dice display, with the hand placed 50 units below that copy's first die.
        if (gameCount == 1 && !isDiceHelpComplete)
        {
            helpPanelInGame.GetComponent<Image>().raycastTarget = false;
            helpPanelInGame.SetActive(true);
            hand.SetActive(true);
            isHelpOn = true;
            Instantiate(GameManager.instance.diceText, helpPanelInGame.transform, true);
            Vector3 pos = helpPanelInGame.transform.GetChild(0).GetChild(0).position;
            pos.y -= 50;
            hand.transform.position = pos;
        }
        else if (gameCount == 2 && !isSpecialRingHelpComplete && !isFirstTurn)
        {
            // Special-ring tutorial: the panel now blocks taps and shows a copy of the ring
            // ability panel. The !isFirstTurn check keeps it off until player 1 has taken a turn.
            helpPanelInGame.GetComponent<Image>().raycastTarget = true;
            helpPanelInGame.SetActive(true);
            isHelpOn = true;
            Instantiate(ringAbilityPanel, helpPanelInGame.transform, true);
            help_Text.text = "Use Special Rings";
            help_Text.gameObject.SetActive(true);
        }
    }

    public void AfterClickOnSpecialRingInHelp()
    {
        helpPanelInGame.SetActive(false);
        help_Text.gameObject.SetActive(false);
        isHelpOn = false;
        isSpecialRingHelpComplete = true;
        // Children are destroyed from the last index down, which clears every copy the tutorial
        // added.
        for (int count = helpPanelInGame.transform.childCount - 1; count >= 0; count--)
        {
            Destroy(helpPanelInGame.transform.GetChild(count).gameObject);
        }

    }

    public void AfterDiceClick()
    {
        hand.SetActive(false);
        for (int count = helpPanelInGame.transform.childCount - 1; count >= 0; count--)
        {
            Destroy(helpPanelInGame.transform.GetChild(count).gameObject);
        }
        // Copies the cells marked for the roll onto the panel so the player sees where to tap.
        foreach (var item in GameManager.instance.highlightedDots)
        {
            Instantiate(item, helpPanelInGame.transform, true);
        }

        help_Text.text = "Click on anyone number";
        help_Text.gameObject.SetActive(true);
    }

    public void AfterClickOnDotInDiceHelp()
    {
        helpPanelInGame.SetActive(false);
        help_Text.gameObject.SetActive(false);
        isHelpOn = false;
        isDiceHelpComplete = true;
        for (int count = helpPanelInGame.transform.childCount - 1; count >= 0; count--)
        {
            Destroy(helpPanelInGame.transform.GetChild(count).gameObject);
        }
    }
}
