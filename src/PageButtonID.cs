/*
 * Attaches a single editable integer id to its GameObject.
 */
using UnityEngine;

public class PageButtonID : MonoBehaviour {
    public int id;
}
