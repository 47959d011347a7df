/*
 * Each frame shows Player1's current photo on ava whenever it differs from the sprite last copied.
 */
using UnityEngine;

public class AvatarReload : MonoBehaviour {

    public Sprite oldAvatar;
    public SpriteRenderer ava;

    void Update () {
        if (oldAvatar != Players.Player1.Photo)
        {
            oldAvatar = Players.Player1.Photo;
            ava.sprite = oldAvatar;
        }
    }
}
