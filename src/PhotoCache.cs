/*
 * Caches player photo sprites by key and announces every delivery through the static OnLoadPhoto
 * action, whether the sprite came from the cache or was added later. GetPhoto answers from the
 * cache when it can and otherwise asks Fox.GetUserPhoto, while AddPhoto stores a sprite and raises
 * the event.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PhotoCache {

    public static Dictionary<string, Sprite> Photos = new Dictionary<string, Sprite>();


    public static System.Action<Photo> OnLoadPhoto = photo => { };


    /// <summary>
    /// Raises the event only on a cache hit and never requests a photo.
    /// </summary>
    public static void GetPhotoCache(string login) {
        if (Photos.ContainsKey(login)) {
            Sprite s = Photos[login];
            OnLoadPhoto(new Photo(login, s));
        }    
    }

    public static void GetPhoto(string login) {

        // A null key does nothing, and no event is raised.
        if (login != null) {

            if (Photos != null) {

                if (Photos.ContainsKey(login)) {
                    Sprite s = Photos[login];
                    OnLoadPhoto(new Photo(login, s));
                } else {

                    Fox.GetUserPhoto(login);

                }

            }

        }

    }

    /// <summary>
    /// The first sprite stored for a key is kept, but the event always carries the sprite just
    /// passed in.
    /// </summary>
    public static void AddPhoto(string login, Sprite sp) {
        if (!Photos.ContainsKey(login)) {
            Photos.Add(login, sp);
        }
        OnLoadPhoto(new Photo(login, sp));
    }

    /// <summary>
    /// After removal, the next GetPhoto for this key requests the photo again.
    /// </summary>
    public static void RemovePhoto(string login) {
        if (login != null) {
            if (Photos.ContainsKey(login)) {
                Photos.Remove(login);
            }
        }
    }

    public class Photo {

        public string login;
        public Sprite photo;

        public Photo(string login, Sprite sp) {
            this.login = login;
            this.photo = sp;
        }

    }

}
