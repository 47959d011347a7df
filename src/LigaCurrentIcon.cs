/*
 * Initialises the leagues, then shows the icon that matches the current league number.
 */
using UnityEngine;
using UI.Windows;

public class LigaCurrentIcon : MonoBehaviour {

    public SpriteRenderer icon;
    public Sprite[] icons;
    
    void Start()
    {
        Ligas.Instance.Init();
        int id = Ligas.numLiga;
        // League numbers -3, -2, -1, 1, 2 and 3 pick icons 0 to 5; any other number, 0 included,
        // leaves the sprite unchanged.
        if (id == -3)
        {
            icon.sprite = icons[0];
        }
        if (id == -2)
        {
            icon.sprite = icons[1];
        }
        if (id == -1)
        {
            icon.sprite = icons[2];
        }
        if (id == 1)
        {
            icon.sprite = icons[3];
        }
        if (id == 2)
        {
            icon.sprite = icons[4];
        }
        if (id == 3)
        {
            icon.sprite = icons[5];
        }
    }
}
