/*
 * The game is tested against the movie service stub, which runs in-process on a background thread.
 * The platform's default proxy points at that stub, so every HttpClient the game's WWW requests
 * create is served by it. The static constructor starts the service, waits until it accepts
 * connections and registers the levels once. Each test then sends console output to its own buffer
 * and loads the Menu level. Each step is one tap followed by frames run until idle, and the
 * assertions read button labels and count printed lines.
 */
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests {
    const string Service = "http://127.0.0.1:5099";
    static readonly string[][] Data = File.ReadAllLines("movies.txt").Select(line => line.Split('|')).ToArray();
    readonly StringWriter output = new();

    static GameTests() {
        // "--urls" binds the service to Service. IsBackground lets the test process exit while the
        // service is still running.
        new Thread(() => Assembly.Load("MovieService").EntryPoint.Invoke(null, [new[] { "--urls", Service, "--Logging:LogLevel:Default=Warning" }])) { IsBackground = true }.Start();
        // Every HttpClient created from now on sends its requests to Service as a proxy. The
        // game's absolute URLs therefore arrive at the stub, which routes them by path.
        HttpClient.DefaultProxy = new WebProxy(Service);
        // This polls until a GET no longer faults. Any HTTP answer counts as ready, including a
        // 404.
        SpinWait.SpinUntil(() => !new HttpClient().GetAsync(Service).ContinueWith(reply => reply.IsFaulted).Result);
        Host.Register();
    }

    public GameTests() {
        Console.SetOut(output);
        // The level load clears Application.scene, which drops the objects left by the previous
        // test.
        Tap(() => Application.LoadLevel("Menu"));
    }

    static void Tap(Action button) {
        button();
        Host.RunUntilIdle();
    }

    static void PickSecondGenre() {
        Tap(Host.db.OpenGenreMenu);
        Tap(Host.Buttons()[1].GetComponent<GenreButton>().SelectThisGenre);
    }

    /// <summary>
    /// This counts output lines that start with the given text. For example, "[ad]" counts the
    /// lines printed when ads play.
    /// </summary>
    int Lines(string start) => output.ToString().Split('\n').Count(line => line.StartsWith(start));

    static IEnumerable<string> Shown() => Host.Buttons().Select(Host.Label);

    [Fact]
    public void SplashPlaysAnAdThenLoadsTheMenuAfterItsDuration() {
        var start = DateTime.Now;
        Application.LoadLevel("Splash");
        // The first frame only builds the Splash level at its end. Its behaviour therefore first
        // runs Start and Update in the second frame, when the ad is expected and the Menu's
        // DBManager is not yet there.
        Application.RunFrame();
        Application.RunFrame();
        Assert.Equal(1, Lines("[ad]"));
        Assert.Null(GameObject.FindGameObjectWithTag("DBManager"));
        Host.RunUntilIdle();
        Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(2));
        Assert.NotNull(GameObject.FindGameObjectWithTag("DBManager"));
    }

    [Fact]
    public void GenreMenuHidesTheMovieAndTogglesOneButtonPerGenre() {
        Tap(() => Host.db.GetRandomMovie(false));
        Tap(Host.db.OpenGenreMenu);
        Assert.False(Host.movies.activeSelf);
        Assert.Equal(Data.Select(genre => genre[0]), Shown());
        // Genre ids are expected to run from 1 to the number of lines in movies.txt, matching the
        // stub's 1-based ids.
        Assert.Equal(Enumerable.Range(1, Data.Length), Host.Buttons().Select(button => button.GetComponent<GenreButton>().genreID));
        Tap(Host.db.OpenGenreMenu);
        Assert.Empty(Shown());
        Assert.False(Host.genres.activeSelf);
    }

    [Fact]
    public void GenrePickShowsATitleOfThatGenreAndTheMenuReopensOnce() {
        PickSecondGenre();
        Assert.Contains(Host.Label(Host.movies), Data[1][1..]);
        Assert.False(Host.genres.activeSelf);
        Tap(Host.db.OpenGenreMenu);
        Assert.Equal(Data.Select(genre => genre[0]), Shown());
    }

    [Fact]
    public void RandomMovieAfterAGenrePickAsksWithoutAGenre() {
        PickSecondGenre();
        Tap(() => Host.db.GetRandomMovie(false));
        Assert.Equal(0, Host.db.genre);
        Assert.Contains(Host.Label(Host.movies), Data.SelectMany(genre => genre[1..]));
    }

    [Fact]
    public void TheTapPastTenBringsOneAdAndTheCountStartsAgain() {
        // Lines counts the ads printed so far in the whole test. Ten opens give 0 ads, the
        // eleventh gives 1, and the next ten leave the count at 1.
        foreach (var (taps, ads) in new[] { (10, 0), (1, 1), (10, 1) }) {
            for (int i = 0; i < taps; i++) Host.db.OpenGenreMenu();
            Application.RunFrame();
            Assert.Equal(ads, Lines("[ad]"));
        }
        // This drains the coroutines the taps started.
        Host.RunUntilIdle();
    }

    [Fact]
    public void FailedRequestsPrintTheScriptsErrorAndShowNothing() {
        // One past the last genre makes the stub answer 404 Not Found, which WWW turns into an
        // error.
        Host.db.genre = Data.Length + 1;
        Tap(() => Host.db.GetRandomMovie(true));
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
        Tap(Host.db.OpenGenreMenu);
        // The working proxy is restored here for the steps and tests that follow.
        HttpClient.DefaultProxy = new WebProxy(Service);
        Assert.False(Host.movies.activeSelf);
        Assert.Empty(Shown());
        Assert.Equal(2, Lines("Something is not working.."));
        // This claims one more genre than the service has. The test expects only the real genres'
        // buttons, so the id that gets a 404 adds no button.
        Host.Set(Host.db, "numberOfMovieGenres", Data.Length + 1);
        Tap(() => Host.db.StartCoroutine("GetMovieGenres"));
        Assert.Equal(Data.Select(genre => genre[0]), Shown());
    }
}
