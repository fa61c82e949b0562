/*
 * Each genre button, when clicked, stores its ID on the tagged DBManager, then asks it for a
 * random movie of that genre.
 */
using UnityEngine;

public class GenreButton : MonoBehaviour {

    public string genreName;
    public int genreID;


    public void SelectThisGenre() {
        GameObject db = GameObject.FindGameObjectWithTag("DBManager");
        db.GetComponent<DBManager>().genre=genreID;
        db.SendMessage("GetRandomMovie",true,SendMessageOptions.DontRequireReceiver);
    }
}
