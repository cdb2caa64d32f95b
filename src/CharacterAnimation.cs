/*
 * Plays frame-by-frame sprite animations on the attached UI Image. PlayAnim starts a looping idle
 * cycle. When needKill is set, that cycle hands over after twelve frames to a blast cycle, which
 * plays a sound, shows fourteen frames and then deactivates the object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterAnimation : MonoBehaviour
{

    private Image imageCH;

    public Sprite[] spritesLiveIcon;
    public float spriteAnimSpeed;

    public Sprite[] spritesBlastIcon;

    public bool needKill = false;

    /// <summary>
    /// Frame counter shared by both cycles. The idle cycle never resets it, so frames shown during
    /// earlier PlayAnim calls count toward the twelve.
    /// </summary>
    private int stop = 0;

    // Start is called before the first frame update
    void Start () {
    }

    public void PlayAnim () {
        imageCH = GetComponent<Image>();
        // Stopping by name first keeps repeated calls from running two idle cycles at once.
        StopCoroutine("AnimationMethod");
        StartCoroutine("AnimationMethod");
    }

    IEnumerator AnimationMethod () {
        Sprite[] sprites = spritesLiveIcon;
        int i = 0;
        while (true) {
            stop++;
            if (needKill && stop > 12) {
                StopCoroutine("AnimationMethod");
                StopCoroutine("BlastAnimationMethod");
                StartCoroutine("BlastAnimationMethod");
                break;
            } else {
                imageCH.sprite = sprites[i];
                i++;

                if (i >= sprites.Length) {
                    i = 0;
                }
                yield return new WaitForSeconds(spriteAnimSpeed / 2);
            }

        }
    }

    IEnumerator BlastAnimationMethod () {
        Sprite[] sprites = spritesBlastIcon;
        int i = 0;
        stop = 0;
        SoundController.instance.Blast();
        while (true) {
            stop++;
            // Stop was reset to zero above, so frames 1 to 14 are shown. With spriteAnimSpeed 0.2
            // that is about 1.4 seconds before the object hides.
            if (stop > 14) {
                StopCoroutine("BlastAnimationMethod");
                stop = 0;
                gameObject.SetActive(false);
                break;
            } else {
                imageCH.sprite = sprites[i];
                i++;

                if (i >= sprites.Length) {
                    i = 0;
                }
                yield return new WaitForSeconds(spriteAnimSpeed / 2);
            }
        }
    }


}
