/*
 * Picks the table sprite for the current league when the scene starts and loads it from the
 * Resources "Boards" folder.
 */
using UnityEngine;

public class BoardManager : MonoBehaviour {

    public SpriteRenderer board;
    void Start()
    {

        string file = "001";
        // Leagues -3 to -1 map to "001" to "003" and 1 to 3 map to "004" to "006"; any other
        // value, 0 included, falls back to "001".
        switch (Ligas.numLiga)
        {
            case -3:
                file = "001";
                break;
            case -2:
                file = "002";
                break;
            case -1:
                file = "003";
                break;
            case 1:
                file = "004";
                break;
            case 2:
                file = "005";
                break;
            case 3:
                file = "006";
                break;
            default:
                file = "001";
                break;
        }
        board.sprite = GetBoard(file);
    }
    public static Sprite GetBoard(string file)
    {
        // Resources.Load returns null when no sprite has that name, which would leave the board
        // without a sprite.
        return Resources.Load<Sprite>("Boards/" + file);
    }
	

}
