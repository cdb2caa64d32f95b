using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes player 1's turn in a single-player game: shows the thinking text for a short moment, then
/// places on one of the highlighted dots through OnDotClick, as a person's tap would.
/// </summary>
public class AI : MonoBehaviour
{
    public void AiTurn(List<Dot> highlightedDots)
    {
        // The dot is picked first: highlightedDots is GameManager's own list, and OnDotClick changes it.
        Dot dot = highlightedDots[Random.Range(0, highlightedDots.Count)];
        GameManager.instance.thinkingText.gameObject.SetActive(true);
        Timer.Schedule(this, 1f, () =>
        {
            GameManager.instance.thinkingText.gameObject.SetActive(false);
            dot.OnDotClick(1);
        });
    }
}
