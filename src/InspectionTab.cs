/*
 * Base for clickable tabs: a click plays a book sound and raises Clicked, and Selected switches
 * the tab between white at 0.9 scale and gray at 0.8. TabTargetDestroyed is left for subclasses to
 * raise.
 */
using Assets._Project.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class InspectionTab : MonoBehaviour
{
    public System.Action<InspectionTab> Clicked;
    public System.Action<InspectionTab> TabTargetDestroyed;

    private Image _tabImage;
    private bool _selected = true;

    public InspectionTab() { }

    public void OnTabClicked()
    {
        // With no Clicked listener the click does nothing, not even the sound.
        if (Clicked != null)
        {
            SoundEffectsController.Play(SoundType.Book);
            Clicked(this);
        }
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            RefreshSelected();
        }
    }

    protected virtual void Awake()
    {
        _tabImage = GetComponent<Image>();
        // Tabs start unselected although _selected defaults to true; the setter already refreshes,
        // so the next line repeats it.
        Selected = false;
        RefreshSelected();
    }

    void RefreshSelected()
    {
        // Without an Image the flag still changes but the look does not.
        if (_tabImage != null)
        {
            if (_selected)
            {
                _tabImage.color = Color.white;
                transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            }
            else
            {
                _tabImage.color = Color.gray;
                transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }
        }
    }

    protected virtual void OnDestroy()
    { }
}
