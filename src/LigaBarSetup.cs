/*
 * Shifts the league number before passing it to the bar: a negative number gains four (-3 gives 1)
 * and any other gains three (1 gives 4).
 */
using UnityEngine;

public class LigaBarSetup : MonoBehaviour {

    public LigaBar ligabar;

	void Start ()
    {
        if (Ligas.numLiga < 0)
        {
            ligabar.SetLiga(Ligas.numLiga+4);
        }
        else
        {
            ligabar.SetLiga(Ligas.numLiga + 3);

        }
    }	
}
