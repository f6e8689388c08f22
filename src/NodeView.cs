/*
 * Panel that shows the icon, name, description and remaining life of the selected Node, and hides
 * itself when nothing is selected. Assigning SelectedNode moves the LifespanTracker subscription
 * from the old node to the new one and calls Refresh. Refresh fills the texts and shows the life
 * widgets only when the node has a tracker.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeView : MonoBehaviour
{
	private Node _selectedNode;
	private Image _iconImage;
	private Text _nameText;
	private Text _descriptionText;
    private LifeView _lifeView;
    private LifeSliderView _lifeSliderView;

    public Node SelectedNode
    {
        get { return _selectedNode; }
        set
        {
            // Assigning the same node again only refreshes it; a different value first detaches
            // from the old node's tracker.
            if (_selectedNode != value)
            {
                if (_selectedNode != null)
                {
                    LifespanTracker lifespan = _selectedNode.GetComponent<LifespanTracker>();
                    if (lifespan)
                    {
                        lifespan.LifespanReached -= OnSelectedNodeDied;
                    }
                }

                _selectedNode = value;

                if (_selectedNode != null)
                {
                    Refresh();
                }

                gameObject.SetActive(_selectedNode != null);
            }
            else if (_selectedNode != null)
            {
                Refresh();
            }
        }
	}

	private void Awake()
	{
		_iconImage = transform.Find("NodePreview").Find("Image").GetComponent<Image>();
		_nameText = transform.Find("Name Banner").GetComponentInChildren<Text>();
		_descriptionText = transform.Find("Description").GetComponentInChildren<Text>();
        _lifeView = transform.GetComponentInChildren<LifeView>();
        _lifeSliderView = transform.GetComponentInChildren<LifeSliderView>();
    }

    private void Start()
    {
        // The panel starts active so Awake can cache its children, then hides itself here if no
        // node was assigned in the meantime.
        if (SelectedNode == null)
        {
            gameObject.SetActive(false);
        }
    }

    void OnSelectedNodeDied(LifespanTracker nodeLife)
    {
        // Only detaches the handler; the panel keeps showing the node.
        nodeLife.LifespanReached -= OnSelectedNodeDied;
    }

    public void Refresh()
    {
		_iconImage.sprite = _selectedNode.Renderer.sprite;
		// The image is hidden when the node's renderer has no sprite.
		_iconImage.enabled = _iconImage.sprite != null;

		_nameText.text = _selectedNode.GetName();
		_descriptionText.text = _selectedNode.GetDescription();

        LifespanTracker lifespan = _selectedNode.GetComponent<LifespanTracker>();

        if (lifespan != null)
        {
            // Removing before adding keeps a single subscription even when Refresh runs repeatedly
            // on the same node.
            lifespan.LifespanReached -= OnSelectedNodeDied;
            lifespan.LifespanReached += OnSelectedNodeDied;
            _lifeView.gameObject.SetActive(true);
            _lifeSliderView.gameObject.SetActive(true);
            _lifeView.SetTargetValue(lifespan);
            _lifeSliderView.SetTargetValue(lifespan);
        }
        else
        {
            // Without a tracker, both life widgets get a null target and are hidden.
            _lifeView.SetTargetValue(null);
            _lifeSliderView.SetTargetValue(null);
            _lifeView.gameObject.SetActive(false);
            _lifeSliderView.gameObject.SetActive(false);
        }
    }
}
