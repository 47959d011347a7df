/*
 * Adds 100 league score, passing true, whenever MouseDown is called.
 */
using UnityEngine;

public class AddScore : MonoBehaviour {

    void MouseDown()
    {
        Ligas.Instance.AddScore(100, true);
    }
}
