/*
 * A tab that shows a node's sprite as its icon and asks its owner to remove it when that node
 * raises Destroyed. Setting TargetNode moves the Destroyed subscription to the new node; Awake
 * must find the Icon child before any target is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeInspectionTab : InspectionTab
{
    private Node _targetNode;
    private Image _icon;

    public NodeInspectionTab() : base() { }

    public Node TargetNode
    {
        get { return _targetNode; }
        set
        {
            if (_targetNode != value)
            {
                if (_targetNode != null)
                    _targetNode.Destroyed -= OnTargetNodeDestroyed;

                _targetNode = value;

                // Setting null only unsubscribes and leaves the last icon showing.
                if (_targetNode != null)
                {
                    // The sprite is copied once, so later sprite changes on the node don't reach
                    // the icon; a null sprite hides it.
                    _icon.sprite = _targetNode.Renderer.sprite;
                    _icon.enabled = _icon.sprite != null;
                    _targetNode.Destroyed += OnTargetNodeDestroyed;
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _icon = transform.Find("Icon").GetComponent<Image>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_targetNode != null)
            _targetNode.Destroyed -= OnTargetNodeDestroyed;
    }

    void OnTargetNodeDestroyed(Node node)
    {
        if (node == _targetNode && TabTargetDestroyed != null)
            TabTargetDestroyed(this);
    }
}
