/*
 * Fades the attached AudioSource in from silence to the saved music volume when the scene starts,
 * and skips the fade when that saved volume is zero.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour {
    private float fadeTime = 5f;
    private enum Fade { In, Out };

    // Use this for initialization
    void Start() {
        if (PlayerPrefs.GetFloat("Music Volume", 1f) > 0f) {
            StartCoroutine(FadeAudio(fadeTime, Fade.In));
        }
    }

    private System.Collections.IEnumerator FadeAudio(float timer, Fade fadeType) {
        float start = fadeType == Fade.In ? 0.0f : PlayerPrefs.GetFloat("Music Volume", 1f);
        float end = fadeType == Fade.In ? PlayerPrefs.GetFloat("Music Volume", 1f) : 0.0f;
        float i = 0.0f;
        // i grows by Time.deltaTime / timer on each pass, so with a timer of 5 the loop ends once
        // about 5 seconds of frame time have added up. Mathf.Lerp clamps any i above 1 to the end
        // volume.
        float step = 1.0f / timer;

        while (i <= 1.0f) {
            i += step * Time.deltaTime;
            GetComponent<AudioSource>().volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
        }
        yield break;
    }
}
