/*
 * Drives a shop panel and spends or grants a ring currency kept in PlayerPrefs. Opening the panel
 * activates it and plays Show tweens on its IPTweener children. Hiding plays Hide tweens, then
 * deactivates the panel a quarter second later through Timer. Each of the four Buy methods charges
 * 50 rings for 5 of one item, or shows a reward video popup when the balance is short. Real-money
 * purchases go through IPController, and the handler subscribed in OnEnable credits 99 rings when
 * product index 0 reports PURCHASED.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{

    public GameObject shopPanel;

    //=====================================================================
    // IN APP PURCHASES
    //=====================================================================

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed shop from
        // handling purchase callbacks.
        IPController.OnProductPurchasedAtIndex += IPController_OnProductPurchasedAtIndex;
    }

    private void OnDisable()
    {
        IPController.OnProductPurchasedAtIndex -= IPController_OnProductPurchasedAtIndex;
    }

	// Use this for initialization
	void Start () {
        // The panel starts hidden whatever state it was saved with in the scene.
        shopPanel.SetActive(false);
	}

    public void ShopPanelOpen()
    {
        // The panel is activated before the tweeners are gathered, because GetComponentsInChildren
        // without includeInactive skips inactive objects.
        shopPanel.SetActive(true);

        IPTweener[] tweners = shopPanel.GetComponentsInChildren<IPTweener>();
        foreach (IPTweener tween in tweners)
        {
            tween.PlayTween(TweenGroup.Show);
        }
    }

    public void ShopPanelHide()
    {
        IPTweener[] tweners = shopPanel.GetComponentsInChildren<IPTweener>();
        foreach (IPTweener tween in tweners)
        {
            tween.PlayTween(TweenGroup.Hide);
        }

        // The 0.25 second delay gives the Hide tweens time to run, since deactivating the panel at
        // once would cut them off.
        Timer.Schedule(this, 0.25f, () =>
        {
            HideShopPanel();
        });
    }

    void HideShopPanel()
    {
        shopPanel.SetActive(false);
    }

    public void BuyDestroyer()
    {
        // The balance reads as 0 if the key was never set; with 70 rings a purchase leaves 20 and
        // raises the destroyer count by 5.
        int ringTotal = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);

        if (ringTotal >= 50)
        {
            ringTotal -= 50;
            PlayerPrefs.SetInt(GameKey.kPrefRing, ringTotal);
            GameManager.instance.AddRing(0);
            int DRtotal = PlayerPrefs.GetInt(GameKey.kPrefDestroyerRing, 0);
            DRtotal += 5;
            PlayerPrefs.SetInt(GameKey.kPrefDestroyerRing, DRtotal);
            GameManager.instance.uiManager.DRTextUpdate();
        }
        else
        {
            // With fewer than 50 rings, nothing is deducted or granted.
            GameManager.instance.uiManager.ShowRewardVideoPopUp();
        }
    }

    public void BuyExtra()
    {
        // Same 50-for-5 exchange as BuyDestroyer, using the extra ring key and its text refresh.
        int ringTotal = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);
        if (ringTotal >= 50)
        {
            ringTotal -= 50;
            PlayerPrefs.SetInt(GameKey.kPrefRing, ringTotal);
            GameManager.instance.AddRing(0);
            int ERtotal = PlayerPrefs.GetInt(GameKey.kPrefExtraRing, 0);
            ERtotal += 5;
            PlayerPrefs.SetInt(GameKey.kPrefExtraRing, ERtotal);
            GameManager.instance.uiManager.ERTextUpdate();
        }
        else
        {
            GameManager.instance.uiManager.ShowRewardVideoPopUp();
        }
    }

    public void BuyManipulator()
    {
        // Same exchange, using the manipulator key as spelled in GameKey.
        int ringTotal = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);
        if (ringTotal >= 50)
        {
            ringTotal -= 50;
            PlayerPrefs.SetInt(GameKey.kPrefRing, ringTotal);
            GameManager.instance.AddRing(0);
            int MRtotal = PlayerPrefs.GetInt(GameKey.kPrefManipulaterRing, 0);
            MRtotal += 5;
            PlayerPrefs.SetInt(GameKey.kPrefManipulaterRing, MRtotal);
            GameManager.instance.uiManager.MRTextUpdate();
        }
        else
        {
            GameManager.instance.uiManager.ShowRewardVideoPopUp();
        }
    }

    public void BuyTrap()
    {
        // Same exchange, using the trap ring key.
        int ringTotal = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);
        if (ringTotal >= 50)
        {
            ringTotal -= 50;
            PlayerPrefs.SetInt(GameKey.kPrefRing, ringTotal);
            GameManager.instance.AddRing(0);
            int TRtotal = PlayerPrefs.GetInt(GameKey.kPrefTrapRing, 0);
            TRtotal += 5;
            PlayerPrefs.SetInt(GameKey.kPrefTrapRing, TRtotal);
            GameManager.instance.uiManager.TRTextUpdate();
        }
        else
        {
            GameManager.instance.uiManager.ShowRewardVideoPopUp();
        }
    }

    //=====================================================================
    // IN APP PURCHASES
    //=====================================================================

    public void BuyRings(int _index) {
        // This only starts the purchase; rings are credited later in the purchase callback.
        IPController.instance.BuyItemAtIndex(_index);
    }

    private void IPController_OnProductPurchasedAtIndex(int indexPurchasedProduct, string purchaseType) {
        
        // Callbacks with any other purchaseType are ignored.
        if (purchaseType == IPController.PURCHASED) {
            // Only index 0 is handled, so other product indices credit nothing.
            switch (indexPurchasedProduct) {
                case 0:
                    {
                        int ringTotal = PlayerPrefs.GetInt(GameKey.kPrefRing, 0);
                        // A balance of 10 becomes 109.
                        ringTotal += 99;
                        PlayerPrefs.SetInt(GameKey.kPrefRing, ringTotal);
                        GameManager.instance.AddRing(0);
                    }
                    break;                
            }
        }
    }

}
