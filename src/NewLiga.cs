/*
 * Announcement screen for a league change. A negative Ligas.numLiga picks an L sprite for -3 to
 * -1; otherwise Ligas.nextLigaNum picks a G sprite for 1 to 3. ligabar is set to a matching
 * position, and MouseDown hides this object and activates nextScene.
 */
using UnityEngine;

public class NewLiga : MonoBehaviour {
    public GameObject nextScene;
    public SpriteRenderer ligaSPR;
    public Sprite ligaL3;
    public Sprite ligaL2;
    public Sprite ligaL1;

    public Sprite ligaG1;
    public Sprite ligaG2;
    public Sprite ligaG3;

    public LigaBar ligabar;

    void Start() {
        if (Ligas.numLiga < 0) {
            if (Ligas.numLiga == -3) {
                ligaSPR.sprite = ligaL3;
            }

            if (Ligas.numLiga == -2) {
                ligaSPR.sprite = ligaL2;
            }

            if (Ligas.numLiga == -1) {
                ligaSPR.sprite = ligaL1;
            }

            // Shifts negative numbers to positions: -3 gives 1 and -1 gives 3; the other branch
            // adds 3, so 0 gives 3.
            ligabar.SetLiga(Ligas.numLiga + 4);
        }
        else {
            if (Ligas.nextLigaNum == 1) {
                ligaSPR.sprite = ligaG1;
            }

            if (Ligas.nextLigaNum == 2) {
                ligaSPR.sprite = ligaG2;
            }

            if (Ligas.nextLigaNum == 3) {
                ligaSPR.sprite = ligaG3;
            }
            ligabar.SetLiga(Ligas.numLiga + 3);
        }
    }

    void MouseDown() {
        nextScene.SetActive(true);
        gameObject.SetActive(false);
    }
}
