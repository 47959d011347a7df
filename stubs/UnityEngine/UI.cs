// Stand-in for the game engine (Unity): the UI components the scripts use, as data holders, and
// the ads service, which reports every view as watched to the end.
using System;

namespace UnityEngine.UI
{
    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) { isInitialized = true; }

        public static bool IsReady() => isInitialized;

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Ad shown: " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
