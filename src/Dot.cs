/*
 * Handles a click on one board cell and then checks for a win. Cells record ownership in their
 * tag: "Untagged" is empty, and a player index string such as "0" or "1" marks that player's ring.
 * A click either spends a special ring counted in PlayerPrefs or, when the cell is empty and its
 * number equals the rolled dice, places the current player's ring. Each move that changes the
 * board ends in CheckWin, which counts the player's rings along lines through this cell and calls
 * WinGame or ChangeTurn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Dot : MonoBehaviour
{
    /// <summary>
    /// Index of this cell in GameManager.dots. CheckWin reads the row as seq / 7 and the column as
    /// seq % 7, so 23 is row 3, column 2.
    /// </summary>
    public int seq;

    public int number;

    /// <summary>
    /// Set by a Trap ring. The cell keeps its Untagged tag, so it still accepts a placement, which
    /// then sets off the blast instead.
    /// </summary>
    public bool isTrap;

    public void OnDotClick(int curPlayer){
        // Clicks made for a player other than the one whose turn it is are ignored.
        if(curPlayer != GameManager.instance.CurrentPlayer) return;

        if(GameManager.instance.CurrentPlayer == 0) SoundController.instance.Ring();

        // The ring image is the first child of this cell's first child.
        Image imageDot = this.transform.GetChild(0).GetChild(0).GetComponent<Image>();

        // While a special ring is selected, the click is used only for that ring. If its count is
        // zero or the cell has the wrong tag, nothing changes and the turn does not end.
        if(GameManager.instance.ringType != RingType.None){

            if(GameManager.instance.ringType == RingType.Destroyer){
                // Each special ring count is read from PlayerPrefs, lowered by one on use and
                // written back.
                int ring = PlayerPrefs.GetInt(GameKey.kPrefDestroyerRing , 0);

                // Destroyer only removes a ring tagged "1", returning the cell to empty and
                // playing the shared blast animation at its position.
                if(ring > 0 &&  this.transform.tag == "1"){
                    GameManager.instance.destroyerBlast.transform.position = this.transform.position;
                    GameManager.instance.destroyerBlast.gameObject.SetActive(true);
                    GameManager.instance.destroyerBlast.PlayAnim();

                    this.transform.tag = "Untagged";
                    imageDot.enabled = false;
                    ring--;
                    PlayerPrefs.SetInt(GameKey.kPrefDestroyerRing , ring);
                    GameManager.instance.uiManager.DestroyerRing();
                    GameManager.instance.HighLightDiceNoOnBoard(false);
                    GameManager.instance.UpdateDice(0);
                    CheckWin();
                }
                
            }

            else if(GameManager.instance.ringType == RingType.ExtraRing){
                int ring = PlayerPrefs.GetInt(GameKey.kPrefExtraRing , 0);

                // Extra Ring places the current player's ring on any empty cell without needing
                // the dice number.
                if(ring > 0 &&  this.transform.tag == "Untagged"){
                    imageDot.sprite = GameManager.instance.pColor[GameManager.instance.CurrentPlayer];
                    this.transform.tag = GameManager.instance.CurrentPlayer.ToString();
                    imageDot.enabled = true;
                    ring--;
                    PlayerPrefs.SetInt(GameKey.kPrefExtraRing , ring);
                    GameManager.instance.uiManager.ExtraRing();
                    GameManager.instance.HighLightDiceNoOnBoard(false);
                    GameManager.instance.UpdateDice(0);
                    CheckWin();
                }
               
            }

            else if(GameManager.instance.ringType == RingType.Manipulator){
                int ring = PlayerPrefs.GetInt(GameKey.kPrefManipulaterRing , 0);

                // Manipulator takes over a cell tagged "1" by retagging it to the current player.
                if(ring > 0 &&  this.transform.tag == "1"){
                    imageDot.sprite = GameManager.instance.pColor[GameManager.instance.CurrentPlayer];
                    this.transform.tag = GameManager.instance.CurrentPlayer.ToString();
                    imageDot.enabled = true;
                    ring--;
                    PlayerPrefs.SetInt(GameKey.kPrefManipulaterRing , ring);
                    GameManager.instance.uiManager.Manipulator();
                    GameManager.instance.HighLightDiceNoOnBoard(false);
                    GameManager.instance.UpdateDice(0);
                    CheckWin();
                }

            }

            else if(GameManager.instance.ringType == RingType.Trap){
                int ring = PlayerPrefs.GetInt(GameKey.kPrefTrapRing , 0);

                // A trap only goes on an empty cell and is drawn with the pColor[2] sprite.
                if(ring > 0 &&  this.transform.tag == "Untagged"){
                    isTrap = true;
                    imageDot.sprite = GameManager.instance.pColor[2];
                    imageDot.enabled = true;
                    ring--;
                    PlayerPrefs.SetInt(GameKey.kPrefTrapRing , ring);
                    GameManager.instance.uiManager.Trap();
                    GameManager.instance.HighLightDiceNoOnBoard(false);
                    GameManager.instance.UpdateDice(0);
                    CheckWin();
                }
            }
            return;
        }

        else if(!this.transform.CompareTag("Untagged")){
           return;
        }

        else if(GameManager.instance.diceNo != number){
            return;
        }
        
        else{

            // Placing on a trapped cell sets off the blast and leaves the cell empty and
            // untrapped. CheckWin then runs with no new ring for the player.
            if(isTrap){
                GameManager.instance.destroyerBlast.transform.position = this.transform.position;
                GameManager.instance.destroyerBlast.gameObject.SetActive(true);
                GameManager.instance.destroyerBlast.PlayAnim();

                isTrap = false;
                imageDot.enabled = false;
                GameManager.instance.HighLightDiceNoOnBoard(false);
                GameManager.instance.UpdateDice(0);
                CheckWin();
                return;
            }

            // During the dice step of the help, the help is advanced first, and the click is then
            // sent again to the dots entry at seq.
            if(GameManager.instance.help.isHelpOn && !GameManager.instance.help.isDiceHelpComplete){
                GameManager.instance.help.AfterClickOnDotInDiceHelp();
                GameManager.instance.dots[seq].OnDotClick(curPlayer);
                return;
            }

            imageDot.sprite = GameManager.instance.pColor[GameManager.instance.CurrentPlayer];
            this.transform.tag = GameManager.instance.CurrentPlayer.ToString();
            imageDot.enabled = true;
            GameManager.instance.HighLightDiceNoOnBoard(false);
            GameManager.instance.UpdateDice(0);

            // Only player 0's placement spends one ring from GameManager's count.
            if(GameManager.instance.CurrentPlayer == 0) GameManager.instance.AddRing(-1);
        }

        CheckWin();
    }
    /// <summary>
    /// Fills winList with the current player's rings on the line chosen by mode, and four or more
    /// is a win. Matching cells need not be next to each other: cells with other tags are skipped
    /// rather than ending the count.
    /// </summary>
    void CheckWin () {
        List<Dot> winList = new List<Dot> ();
        int winCount = 0;

        if (GameManager.instance.mode == Mode.Row) {

            // seq 17 gives rowStartNo 2, so cells 14 to 20 are scanned.
            int rowStartNo = seq / 7;

            for (int i = 7 * (rowStartNo); i < 7 * (rowStartNo + 1); i++) {

                if (GameManager.instance.dots[i].tag == GameManager.instance.CurrentPlayer.ToString ()) {
                    winCount++;
                    winList.Add (GameManager.instance.dots[i]);
                }
            }
            
        } else if (GameManager.instance.mode == Mode.Coloum) {
            // seq 17 gives column 3, so cells 3, 10, 17, 24, 31 and 38 are scanned.
            int columnNo = seq % 7;

            for (int i = 0; i < 6; i++) {
                if (GameManager.instance.dots[columnNo + (7 * i)].tag == GameManager.instance.CurrentPlayer.ToString ()) {
                    winCount++;
                    winList.Add (GameManager.instance.dots[columnNo + (7 * i)]);
                }

            }
        }

        else if(GameManager.instance.mode == Mode.Advance){
            // Advance tries the row, the column, the rising diagonal and then the falling one,
            // stopping at the first line that reaches four.
            int rowStartNo = seq / 7;
            
            for (int i = 7 * (rowStartNo); i < 7 * (rowStartNo + 1); i++) {

                if (GameManager.instance.dots[i].tag == GameManager.instance.CurrentPlayer.ToString ()) {
                    winCount++;
                    winList.Add (GameManager.instance.dots[i]);
                }
            }

             if(winCount >= 4){
                Debug.Log("Win R A");
            }

            else{
                winCount = 0;
                winList.Clear();

                int columnNo = seq % 7;

                 for (int i = 0; i <= 6; i++) {
                    if (GameManager.instance.dots[columnNo + (7 * i)].tag == GameManager.instance.CurrentPlayer.ToString ()) {
                        winCount++;
                        winList.Add (GameManager.instance.dots[columnNo + (7 * i)]);
                    }
                }   

                if(winCount >= 4){
                    Debug.Log("Win C A");
                }

                else{
                    winCount = 0;
                    winList.Clear();

                    // This diagonal goes up and to the right with a step of -6. The first pass,
                    // with i = 0, counts this cell itself.
                    int count = columnNo;
                    // count equals columnNo + i + 1, so count <= 7 keeps the column within 0 to 6
                    // and stops before a step wraps into another row. For example, seq 15 (row 2,
                    // column 1) checks 15, 9 and 3, and then -3 ends the scan.
                    for(int i = 0 ; i <= 6 ; i++){
                        count++;
                        if(count >= 0 && count <= 7 && seq - (7 * i) + i >= 0 && seq - (7 * i) + i < GameManager.instance.dots.Count){
                            if(GameManager.instance.dots[seq - (7 * i) + i].tag == GameManager.instance.CurrentPlayer.ToString()){
                            winCount++;
                            winList.Add(GameManager.instance.dots[seq - (7 * i) + i]);
                        }    
                        }
                        else{
                            break;
                        }
                        
                    }

                    // The second half walks down and to the left at seq + 6i, with count =
                    // columnNo - i, stopping once the column would drop below 0 or the index
                    // passes the last dot.
                    count = columnNo;
                     for(int i = 1 ; i <= 6 ; i++){
                        count--;
                        if(count >= 0 && count <= 7 && seq + (7 * i) - i >= 0 && seq + (7 * i) - i < GameManager.instance.dots.Count){
                            if(GameManager.instance.dots[seq + (7 * i) - i].tag == GameManager.instance.CurrentPlayer.ToString()){
                            winCount++;
                            winList.Add(GameManager.instance.dots[seq + (7 * i) - i]);
                        }
                        }
                        else{
                            break;
                        }
                        
                    }

                    if(winCount >= 4){
                        Debug.Log("Win D1");
                    }


                    else{
                        winCount = 0;
                        winList.Clear();

                        // The other diagonal walks up and to the left at seq - 8i, including this
                        // cell at i = 0. count is checked before it is lowered, so it equals
                        // columnNo - i at each check.
                        count = columnNo;
                        for(int i = 0 ; i <= 6 ; i++){
                            
                            if(count >= 0 && count <= 7 && seq - (7 * i) - i >= 0 && seq - (7 * i) - i < GameManager.instance.dots.Count){
                                if(GameManager.instance.dots[seq - (7 * i) - i].tag == GameManager.instance.CurrentPlayer.ToString()){
                                winCount++;
                                winList.Add(GameManager.instance.dots[seq - (7 * i) - i]);
                            }
                            }
                            else{
                                break;
                            }
                            count--;
                        }

                        count = columnNo;
                        // Down and to the right at seq + 8i, with count = columnNo + i limited to
                        // 6. For example, seq 9 reaches 17, 25, 33 and 41.
                        for(int i = 1 ; i <= 6 ; i++){
                            count++;
                            if(count >= 0 && count <= 6 && seq + (7 * i) + i >= 0 && seq + (7 * i) + i < GameManager.instance.dots.Count){
                                if(GameManager.instance.dots[seq + (7 * i) + i].tag == GameManager.instance.CurrentPlayer.ToString()){
                                winCount++;
                                winList.Add(GameManager.instance.dots[seq + (7 * i) + i]);
                            }
                            }
                            else{
                                break;
                            }
                        }

                        

                        if(winCount >= 4){
                            Debug.Log("Win D2");
                        }

                        else{
                            winCount = 0;
                            winList.Clear();
                        }
                    }

                    
                }
            }
        }

        if (winCount >= 4) {
            Debug.Log("Win");
            foreach(Dot dot in winList){
                // Each winning cell is cloned into the win panel, keeping its world position.
                // Making it the first sibling draws it behind the panel's other children.
                GameObject d = Instantiate(dot.gameObject , GameManager.instance.winPanel.transform , true);
                d.transform.SetAsFirstSibling();
            }
            GameManager.instance.WinGame();
        } else {
            GameManager.instance.ChangeTurn();
        }
    }

}
