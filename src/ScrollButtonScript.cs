/*
 * Starts the target scrollbar at 0 and lets buttons move its value by a signed step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollButtonScript : MonoBehaviour {
    public Scrollbar ScrollBarTarget;

	void Start () {
        ScrollBarTarget.value = 0;
	}

    public void Scroll(float value)
    {
        ScrollBarTarget.value += value;
    }

}
