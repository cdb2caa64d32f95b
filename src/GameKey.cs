/*
 * Holds PlayerPrefs key names as static strings: first-open and per-mode first-game flags, the
 * special ring counts that Dot reads and lowers, and statistics for games played and won.
 */
using UnityEngine;

public class GameKey : MonoBehaviour {

    public static string kPrefFirstOpenGame = "FirstOpenGame";

    public static string kPrefRing = "Ring";
     public static string kPrefDestroyerRing = "DestroyerRing";
     public static string kPrefExtraRing = "ExtraRing";
     public static string kPrefManipulaterRing = "ManipulaterRing";
     public static string kPrefTrapRing = "TrapRing";

     public static string kPrefFirstGameRow = "FirstGameRow";
     public static string kPrefFirstGameColumn = "FirstGameColumn";
     public static string kPrefFirstGameAdvance = "FirstGameAdvance";


     //Statistics
     public static string kPrefTotalGameCounter = "TotalGameCounter";
     public static string kPrefWinCounter = "WinCounter";
}
