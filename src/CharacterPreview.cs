/*
 * Builds a scaled copy of a character inside a UI rect and rebuilds it whenever the target changes
 * or its rig raises Changed. RefreshRig throws away the previous copy, asks the character for a
 * new preview object, sorts it just above the root Canvas, moves it to this object's layer and
 * centers it in the rect. Enabling the component delays the first build to the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterPreview : MonoBehaviour
{
    public float Scale = 160f;

    private Vector2 _scaleVector;
    private Character _targetCharacter;
    private RectTransform _rectTransform;
    private GameObject _previewHost;
    private Vector3 _rectCenter;

    void Awake()
    {
        _rectTransform = transform as RectTransform;
        // Scale is read only here, and the negative x mirrors the copy: 160 gives (-160, 160).
        _scaleVector = new Vector2(-Scale, Scale);
    }

    void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    void OnDestroy()
    {
        // Clearing the target drops the rig's Changed subscription, so a surviving rig stops
        // calling RefreshRig on this object.
        TargetCharacter = null;
    }

    IEnumerator Initialize()
    {
        // "Hack" to make this work as long as "WaitForEndOfFrame" refers to the end of the frame in which an object exists, not
        // the current frame in which an object becomes enabled.
        if (transform.childCount > 0)
            transform.GetChild(0).gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();

        if (transform.childCount > 0)
            transform.GetChild(0).gameObject.SetActive(true);

        RefreshRig();
    }

    public Character TargetCharacter
    {
        get { return _targetCharacter; }
        set
        {
            if (_targetCharacter != value)
            {
                // A character with no rig when it is set gets no Changed subscription.
                if (_targetCharacter != null && _targetCharacter.Rig != null)
                    _targetCharacter.Rig.Changed -= RefreshRig;

                _targetCharacter = value;

                if (_targetCharacter != null && _targetCharacter.Rig != null)
                    _targetCharacter.Rig.Changed += RefreshRig;

                RefreshRig();
            }
        }
    }

    void RefreshRig()
    {
        // The old copy goes first, so copies don't pile up under this object.
        Destroy(_previewHost);

        if (_targetCharacter != null)
        {
            _previewHost = _targetCharacter.CreatePreviewGameObject();

            // Make blinking consistent
            CharacterRig rig = _previewHost.GetComponentInChildren<CharacterRig>();

            if (rig != null)
                rig.BlinkingOn = _targetCharacter.Rig.BlinkingOn;

            Canvas canvas = transform.root.GetComponent<Canvas>();
            var renderer = _previewHost.GetComponentInChildren<Spriter2UnityDX.EntityRenderer>();
            if (renderer != null)
            {
                renderer.SortingLayerID = canvas.sortingLayerID;
                // One above the Canvas order draws the copy over its own panel, and alpha 1 makes
                // it fully opaque.
                renderer.SortingOrder = canvas.sortingOrder + 1;
                renderer.Alpha = 1;
            }
            else
            {
                var sr = _previewHost.GetComponent<SpriteRenderer>();
                
                // Without an EntityRenderer, only a Thunderstorm gets its sorting and alpha set;
                // other sprite-only copies keep their own values.
                var thunderstorm = _targetCharacter as Thunderstorm;
                if (thunderstorm != null)
                {
                    sr.sortingLayerID = canvas.sortingLayerID;
                    sr.sortingOrder = canvas.sortingOrder + 1;

                    var col = sr.color;
                    col.a = 1;
                    sr.color = col;
                }
            }

            ChangeLayers.ChangeLayersRecursively(_previewHost.transform, gameObject.layer);
            _previewHost.transform.SetParent(transform, false);

            // Parenting with worldPositionStays false, then setting world position from the rect's
            // center, centers the copy regardless of the rect's pivot.
            _previewHost.transform.position = _rectTransform.TransformPoint(_rectTransform.rect.center);
            _previewHost.transform.localScale = _scaleVector;
        }
    }
}
