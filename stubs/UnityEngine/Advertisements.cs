// Stand-in for Unity Ads: no ad service; an ad that plays is one line on standard output.
namespace UnityEngine.Advertisements;

public enum ShowResult { Finished }

public class ShowOptions {
    public bool pause;
    public Action<ShowResult> resultCallback;
}

public static class Advertisement {
    public static bool isSupported = true, allowPrecache, isShowing;
    static bool initialized;
    public static void Initialize(string gameId, bool testMode) => initialized = true;
    public static bool isReady() => initialized && !isShowing;
    public static void Show(string placementId = null, ShowOptions options = null) {
        Debug.Log("[ad] an ad played");
        options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
