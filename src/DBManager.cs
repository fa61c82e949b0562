using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Holds the genre list fetched from the web service, builds one button per genre, and counts menu
/// taps to decide when to show an ad.
/// </summary>
public class DBManager : MonoBehaviour {
    [SerializeField]private int numberOfMovieGenres;
    private List<string> Genres = new List<string>();
    [SerializeField]private int touchCount=0;

    [SerializeField]GameObject PanelPeliculas;
    [SerializeField]GameObject PanelGenero;
    [SerializeField]GameObject PrefabGenero;

    public int genre;

    void Start() {
        if(PanelGenero.activeSelf==true) {
            PanelGenero.SetActive(false);
        }

        if (Advertisement.isSupported) {
            Advertisement.allowPrecache=true;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID",false);
        }
        else {
            Debug.Log("Platform not supported");
        }
    }

    void Update() {
        CheckTouchCount();
    }
    void CheckTouchCount() {
        // Muestra 1 ad cada 10 interacciones del usuario
        if(touchCount>10) {
            var options = new ShowOptions();
            // Pause the game while showing an ad
            options.pause=true;
            // Register a callback to find out what happened after the ad ends
            options.resultCallback=result => Debug.Log(result.ToString());
            Advertisement.Show(null,options);
            touchCount=0;
        }
    }

    //**---- Funciones del DBManager ----**
    public void OpenGenreMenu() {
        touchCount++;

        // GENEROS

        // Abrimos panel de genero de peliculas (si no esta abierto ya)

        if(PanelPeliculas.activeSelf==true)
            PanelPeliculas.SetActive(false);

        // Borramos todos los hijos del panel de generos
        int countofchildren=PanelGenero.transform.childCount;
        // The child count is read once before the loop. Destroy only takes effect at the end
        // of the frame, so the indexes stay valid throughout.
        for(int i=0; i<countofchildren; ++i) {
            Destroy(PanelGenero.transform.GetChild(i).gameObject);
        }
        // Fin borrado

        if(PanelGenero.activeSelf==false) {
            PanelGenero.SetActive(true);
            // Genres are refetched every time the panel opens, because closing it destroys all the
            // buttons it held.
            StartCoroutine("NumberOfMovieGenres");
        }
        else {
            PanelGenero.SetActive(false);
        }
    }
    IEnumerator NumberOfMovieGenres() {
        WWW data = new WWW("http://movies.example/queveohoy/numerodegeneros.php");
        yield return data;

        if(data.error!=null) {
            print("Something is not working.. "+data.error);
        }
        else {
            // int.Parse throws if the reply is not a plain integer, and GetMovieGenres then never
            // starts.
            numberOfMovieGenres=int.Parse(data.text);
            StartCoroutine("GetMovieGenres");
        }
    }
    IEnumerator GetMovieGenres() {
        Genres.Clear();

        // Genre IDs run from 1 to numberOfMovieGenres inclusive. For example, a count of 5
        // requests ids 1 to 5, one request after another.
        for(int i=1; i<numberOfMovieGenres+1; i++) {
            WWW data = new WWW("http://movies.example/queveohoy/getGenres.php?id="+i);
            yield return data;

            // Organizar todos los generos segun su ID en una lista
            if(data.error!=null) {
                print("Something is not working.. "+data.error);
                // The failed genre keeps its place, so each name keeps its ID; it gets no button.
                Genres.Add(null);
            }
            else {
                Genres.Add(data.text);
            }
            // Fin organizar datos
        }
        // Aqui genero todos los botones para cada nombre de los generos
        if(Genres.Count>0) {
            GenerateButtons();
        }
        // Fin generar botones
    }
    void GenerateButtons() {        
        for(int i=0; i<numberOfMovieGenres; i++) {
            if(Genres[i]==null)
                continue;
            GameObject newButton=(GameObject)Instantiate(PrefabGenero,PrefabGenero.transform.position,PrefabGenero.transform.rotation);
            newButton.transform.SetParent(PanelGenero.transform);
            newButton.GetComponentInChildren<Text>().text=Genres[i];
            GenreButton thisGenre=newButton.GetComponent<GenreButton>();
            thisGenre.genreName=Genres[i];
            // IDs start at 1 so that genre 0 can mean that no genre is chosen.
            thisGenre.genreID=i+1;

        }
    }
    void ShowMovieName(string name) {
        PanelPeliculas.GetComponentInChildren<Text>().text=name;
    }

    //Obtiene una pelicula con o sin contar el genero
    public void GetRandomMovie(bool withGenre) {
        touchCount++;
        // Pelicula aleatoria con el género elegido en el panel de generos
        if(withGenre) {
            StartCoroutine("GetRandomMovieIE");
        }
        // Pelicula aleatoria sin elegir género
        else {
            genre=0;
            StartCoroutine("GetRandomMovieIE");
        }
    }
    IEnumerator GetRandomMovieIE() {
        // Si tenemos género elegido:

        if(genre!=0) {
            WWW data = new WWW("http://movies.example/queveohoy/getMovie.php?genreid="+genre);
            yield return data;

            // Ocultamos el panel de generos
            if(PanelGenero.activeSelf)
                PanelGenero.SetActive(false);

            if(data.error!=null) {
                print("Something is not working.. "+data.error);
            }
            else {
                PanelPeliculas.SetActive(true);
                ShowMovieName(data.text);
            }

        }

        // Si no tenemos género elegido:
        else if(genre==0) {
            WWW data = new WWW("http://movies.example/queveohoy/getMovie.php");
            yield return data;

            // Ocultamos el panel de generos
            if(PanelGenero.activeSelf)
                PanelGenero.SetActive(false);

            if(data.error!=null) {
                print("Something is not working.. "+data.error);
            }
            else {
                PanelPeliculas.SetActive(true);
                ShowMovieName(data.text);
            }
        }
    }
}
