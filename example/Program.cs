// The engine's part: builds the levels, runs frames, takes the player's taps and prints the screen.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Register has to come first, because RunFrame looks the pending level up in Application.levels.
// LoadLevel only records the name, and the Splash level is built at the end of the first frame
// that RunUntilIdle runs.
Host.Register();
Application.LoadLevel("Splash");
Host.RunUntilIdle();
Console.WriteLine("Menu: tap g, r or a genre's number");
// The loop ends when ReadLine returns null, which happens at the end of standard input.
for (string tap; (tap = Console.ReadLine()) != null;) {
    if (tap == "g") Host.db.OpenGenreMenu();
    else if (tap == "r") Host.db.GetRandomMovie(false);
    else if (int.TryParse(tap, out var n)) Host.Buttons().ElementAtOrDefault(n - 1)?.GetComponent<GenreButton>().SelectThisGenre();
    Host.RunUntilIdle();
    // Buttons are listed only while the genre panel is active. Otherwise the empty collection
    // expression prints nothing.
    var buttons = Host.genres.activeSelf ? Host.Buttons() : [];
    for (int i = 0; i < buttons.Length; i++) Console.WriteLine($"[{i + 1}] {Host.Label(buttons[i])}");
    if (Host.movies.activeSelf) Console.WriteLine("Movie: " + Host.Label(Host.movies));
}

public static class Host {
    public static DBManager db;
    public static GameObject movies, genres;

    // The levels as their scenes hold them; serialized fields are set by name, as Unity does.
    public static void Register() {
        // Set finds a non-public instance field by its exact name on the runtime type. If that
        // name is not found, GetField gives null and SetValue throws.
        Application.levels["Splash"] = () => Set(new GameObject("Splash").AddComponent<SplashScreenController>(), "duration", 2);
        Application.levels["Menu"] = () => {
            movies = WithText("PanelPeliculas");
            movies.SetActive(false);
            genres = new GameObject("PanelGenero");
            var prefab = WithText("PrefabGenero");
            prefab.AddComponent<GenreButton>();
            // The tag lets GameObject.FindGameObjectWithTag("DBManager") find this object.
            // AddComponent calls Awake at once, before the three Set calls below, so Awake sees
            // these fields unset.
            db = new GameObject("DBManager") { tag = "DBManager" }.AddComponent<DBManager>();
            Set(db, "PanelPeliculas", movies);
            Set(db, "PanelGenero", genres);
            Set(db, "PrefabGenero", prefab);
        };
    }

    static GameObject WithText(string name) {
        var obj = new GameObject(name);
        // The label sits on a child object, which is why Label searches with
        // GetComponentInChildren.
        new GameObject("Text").AddComponent<Text>().gameObject.transform.SetParent(obj.transform);
        return obj;
    }

    public static void Set(object behaviour, string field, object value) =>
        behaviour.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, value);

    public static GameObject[] Buttons() => Enumerable.Range(0, genres.transform.childCount).Select(i => genres.transform.GetChild(i).gameObject).ToArray();

    public static string Label(GameObject obj) => obj.GetComponentInChildren<Text>().text;

    /// <summary>
    /// The do-while runs at least one frame even if the host is already idle. The 10 ms sleep lets
    /// WWW requests and WaitForSeconds make progress between frames.
    /// </summary>
    public static void RunUntilIdle() {
        do {
            Application.RunFrame();
            Thread.Sleep(10);
        } while (!Application.isIdle);
    }
}
