/*
 * Floating score popup: Show sets the text and position, then CoShow moves it up 0.3 units while
 * fading to transparent over half a second, and finally returns it to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreEffect : MonoBehaviour {

    [SerializeField]
    private TextMeshPro scoreText;

    private Transform myTransform;

    private void Awake() {
        myTransform = transform;
    }

    public void Show(int score, Vector3 pos) {
        // Follows theme changes while shown; CoShow removes this handler after the fade.
        ColorThemeHandler.AddController(ChangeColorTheme);
        ChangeColorTheme(ColorThemeHandler.GetColorTheme());

        scoreText.text = string.Format("{0}", score);

        myTransform.position = new Vector3(pos.x, pos.y+0.1f, pos.z);
        StartCoroutine(CoShow());
    }

    private void ChangeColorTheme(COLORTHEME colortheme) {
        if(colortheme == COLORTHEME.DAY) {
            // The day theme uses a fixed dark RGB colour; any other theme uses white.
            scoreText.color = new Color(107 / 255f, 66/255f, 38 / 255f);
        }
        else {
            scoreText.color = Color.white;
        }
    }

    IEnumerator CoShow() {
        myTransform.DOMoveY(myTransform.localPosition.y+0.3f, 0.5f);
        var clr = Color.white;
        clr.a = 0f;
        scoreText.DOColor(clr, 0.5f);

        yield return new WaitForSeconds(0.5f);
        ColorThemeHandler.RemoveController(ChangeColorTheme);

        ObjectPoolManager.Instance.Release(gameObject);
    }
}
