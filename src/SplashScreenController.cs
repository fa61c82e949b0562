/*
 * Initializes ads and shows one if it is ready, then waits for it to close and for duration more
 * seconds before loading the Menu scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class SplashScreenController : MonoBehaviour {
    [SerializeField]private int duration;
    
    void Awake() {
        if (Advertisement.isSupported) {
            Advertisement.allowPrecache=true;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID",true);
        }
        else {
            Debug.Log("Platform not supported");
        }
    }

    // Use this for initialization
    void Start() {
        StartCoroutine("countdown");
    }

    IEnumerator countdown() {
        // Iniciamos inmediatamente los anuncios para evitar errores
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID",false);

        if(Advertisement.isReady()) {
            Advertisement.Show();
        }
        // This polls once per frame, so the duration wait begins only after the ad has closed.
        while(Advertisement.isShowing==true) {
            yield return null;
        }

        // The duration is in seconds, so zero loads the menu right after the ad.
        yield return new WaitForSeconds(duration);

        Application.LoadLevel("Menu");
    }
}
