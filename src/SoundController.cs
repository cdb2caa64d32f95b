/*
 * Plays the game's one-shot sound effects through a single AudioSource and keeps a muted flag in
 * player prefs that every effect checks first. Awake makes the first instance the shared one and
 * sets the toggle button icon from the stored flag. ChangeSound flips the flag, and each effect
 * method reads it again on every call before playing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake. Other scripts reach the effects through it, so it has to be assigned
    /// before they call in.
    /// </summary>
    public static SoundController instance;
    public Image button;
    public Sprite soundOffIcon;
    public Sprite soundOnIcon;

    AudioSource source;

    public AudioClip tap;
    public AudioClip giftOpen;
    public AudioClip dice;
    public AudioClip ring;
    public AudioClip blast;
    public AudioClip win;
    public AudioClip fail;
	public AudioClip popUp;

    /// <summary>
    /// Key of the stored muted flag, where true means sound is off. Effects read it on each call,
    /// so a toggle applies to the very next sound.
    /// </summary>
    public static string kPrefIsSoundOff = "IsSoundOff";

	void Awake () {

		if(instance==null)
		{
        	instance = this;

			source = GetComponent<AudioSource>();

			if(PlayerPrefsX.GetBool(kPrefIsSoundOff))
			{
			    SoundOff();
			}
			else
			{
				SoundOn();
			}	
		}
        else
		{
			// A second copy removes only this component and leaves the first instance as the
			// shared one.
			Destroy(this);
		}
	}

    public void ChangeSound()
    {
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff)==true)
        {
            // Tap runs after SoundOn, so the flag already reads false and the click is heard. The
            // off branch plays nothing.
            SoundOn();
            Tap();
        }
        else
        {
            SoundOff();
        }
    }

	public void SoundOn()
    {
		// The flag and the button icon are updated together so the stored state and the icon
		// agree.
		PlayerPrefsX.SetBool(kPrefIsSoundOff, false);
        button.sprite = soundOnIcon;
    }

    public void SoundOff()
    {
        PlayerPrefsX.SetBool(kPrefIsSoundOff, true);
        button.sprite = soundOffIcon;
    }
	
	public void Tap ()
	{
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff)==false)
        {
            source.PlayOneShot(tap);
        }
    }

    public void GiftOpen()
    {
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false)
        {
            source.PlayOneShot(giftOpen);
        }
    }

    public void Dice()
    {
		if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false) {
            source.PlayOneShot(dice);
        }
	}
	
	public void Ring()
    {
		if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false) {
            source.PlayOneShot(ring);
        }
	}

    public void Blast()
    {
		if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false)
        {
            source.PlayOneShot(blast);
        }
    }

    public void Win()
    {
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false)
        {
            source.PlayOneShot(win);
        }
    }

    public void Fail()
    {
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false)
        {
            source.PlayOneShot(fail);
        }
    }
	
	public void PopUp()
    {
        if (PlayerPrefsX.GetBool(kPrefIsSoundOff) == false)
        {
            source.PlayOneShot(popUp);
        }
    }
}
