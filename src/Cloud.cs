/*
 * Shows a cloud tile as a center object plus side pieces, and the tile counts as open whenever its
 * center object is hidden.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

    public bool Open { get { return !_sides[0].activeSelf; } }

    private GameObject[] _sides;

    private void Awake() {
        Transform sides = transform.Find("Sides");
        _sides = new GameObject[sides.childCount + 1];
        _sides[0] = transform.Find("Center").gameObject;
        for (int i = 1; i < _sides.Length; i++)
            _sides[i] = sides.GetChild(i - 1).gameObject;
    }

    /// <summary>
    /// The direction cast to int indexes _sides, where slot 0 is the center. Switching a closed
    /// tile on with None first hides the first four side pieces.
    /// </summary>
    public void SetSide(Direction direction, bool on) {
        if (!Open && direction == Direction.None && on) {
            _sides[1].SetActive(false);
            _sides[2].SetActive(false);
            _sides[3].SetActive(false);
            _sides[4].SetActive(false);
        }
        _sides[(int) direction].SetActive(on);
    }
}
