/*
 * Runs the loading screen. It chooses the visual theme by comparing the clock with a fixed cutoff.
 * It then waits for GDPR consent in the EU, or for terms agreement where TERMS.IsKR is true.
 * Finally it loads the "play" scene asynchronously while filling the progress images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingHandler : MonoBehaviour {

    [SerializeField]
    private Image[] progress;


    private void Awake() {
        System.DateTime xmasDay = new System.DateTime(2018, 12, 26, 0, 0, 0);
        System.DateTime currentTime = System.DateTime.Now;
        // The NORMAL theme applies after the cutoff; before it, XMAS applies.
        if (currentTime > xmasDay) {
            ThemeController.SetTheme(THEME.NORMAL);
        }
        else {
            ThemeController.SetTheme(THEME.XMAS);
        }
    }

    // Use this for initialization
    void Start() {
        for (int i = 0; i < progress.Length; i++) {
            progress[i].fillAmount = 0;
        }

		Handheld.StartActivityIndicator ();
        StartCoroutine(CoLoading());
    }

    private IEnumerator CoLoading() {
        if (GDPR.IsEU) {
            if (!GDPR.IsGDPRAgreed)
                GDPR.Show(null);

            // Polls every 0.1 seconds; the scene load does not start until agreement is given.
            while (!GDPR.IsGDPRAgreed)
                yield return new WaitForSeconds(0.1f);
        } else if (TERMS.IsKR()) {
            if (!TERMS.IsTermsAgree())
                TERMS.ShowTerms();

            while (!TERMS.IsTermsAgree())
                yield return new WaitForSeconds(0.1f);
        }

        AsyncOperation operation = SceneManager.LoadSceneAsync("play");
        while (!operation.isDone) {
            for (int i = 0; i < progress.Length; i++) {
                // AsyncOperation.progress holds at 0.9 until the scene activates, so the bars may
                // not reach full before the switch.
                progress[i].fillAmount = operation.progress;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
