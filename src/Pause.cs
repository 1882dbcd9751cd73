/*
 * Enabling this object freezes time, shows the pause UI and sets is_pause, with a 20% chance of an
 * ad; disabling it undoes all three.
 */
using UnityEngine;

public class Pause : MonoBehaviour {

    void OnEnable()
    {
        Time.timeScale = 0f;
        MainController.Instance.ui.pause.SetActive(true);
        MainController.Instance.is_pause = true;
        if(Random.value <= 0.2f){
            Ads.Instance.ShowAd();
        }
    }

    void OnDisable()
    {
        Time.timeScale = 1f;
        MainController.Instance.ui.pause.SetActive(false);
        MainController.Instance.is_pause = false;
    }
}
