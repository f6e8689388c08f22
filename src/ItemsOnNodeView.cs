/*
 * Lists up to three Equipment items lying on a target node and lets the player pick one up. Awake
 * takes the first child LootViews as slots and finds the title text by name across the scene.
 * Refresh fills slots in the order of the node's LootHosts, skipping non-Equipment loot, and shows
 * panel and title only while a slot is filled. The node's LootChanged event, a target change and
 * OnEnable all call Refresh.
 */
using Assets._Project.Scripts;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemsOnNodeView : MonoBehaviour
{
    private int _maxItemsOnGround = 3;
    private LootView[] _itemsOnNodeViews;
    private Text _titleText;
    private Node _targetNode;
    private Transform parentBack;

    void Awake()
    {
        _itemsOnNodeViews = new LootView[_maxItemsOnGround];
        parentBack = this.transform;
        parentBack.gameObject.SetActive(false);
        // Only the first three children become slots; any further children are ignored.
        for (int i = 0; i < parentBack.childCount && i < _itemsOnNodeViews.Length; i++)
        {
            _itemsOnNodeViews[i] = parentBack.GetChild(i).GetComponent<LootView>();
        }
        _titleText = GameObject.Find("ItemsOnGroundTitle").GetComponent<Text>();
        _titleText.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        Refresh();
    }

    public Node TargetNode
    {
        get { return _targetNode; }
        set
        {
            if (_targetNode != value)
            {
                if (_targetNode != null)
                    _targetNode.LootChanged -= Refresh;

                _targetNode = value;

                if (_targetNode != null)
                    _targetNode.LootChanged += Refresh;

                Refresh();
            }
        }
    }

    public void Refresh()
    {
        if (_targetNode != null)
        {

            List<Loot> loot = new List<Loot>();

            foreach (var lootHost in _targetNode.LootHosts)
            {
                var l = lootHost.Loot;
                if(l is Equipment)
                {
                    loot.Add(l);
                }
            }

            int activeCount = 0;
            // With two Equipment items, slots 0 and 1 show them, slot 2 is hidden and cleared, and
            // activeCount ends at 2; a fourth item would get no slot.
            for (int i = 0; i < _itemsOnNodeViews.Length; i++)
            {
                if (i < loot.Count)
                {
                    activeCount++;
                    _itemsOnNodeViews[i].gameObject.SetActive(true);
                    _itemsOnNodeViews[i].SetTargetValue(loot[i]);
                }
                else
                {
                    _itemsOnNodeViews[i].gameObject.SetActive(false);
                    _itemsOnNodeViews[i].SetTargetValue(null);
                }
            }

            if (activeCount > 0)
            {
                parentBack.gameObject.SetActive(true);
                _titleText.gameObject.SetActive(true);
            }
            else
            {
                parentBack.gameObject.SetActive(false);
                _titleText.gameObject.SetActive(false);
            }

        }
        else
        {
            // With no target node, panel and title are both hidden.
            parentBack.gameObject.SetActive(false);
            _titleText.gameObject.SetActive(false);
        }
    }

    public void ItemClicked(int index)
    {
        Player player = GameManager.Instance.Player;
        // Slot i shows the i-th Equipment host, as Refresh lists them.
        LootHost host = _targetNode.LootHosts.FindAll(h => h.Loot is Equipment)[index];
        // With both item slots full, DropItem(1) is called before the pickup of an item.
        if (player.GetAvailableLootIndex(host.Loot) < 0)
        {
            player.DropItem(1);
        }
        // The pickup goes to GameManager.AddAction; the slot hides at once, and the next Refresh
        // decides what the slots show.
        GameManager.Instance.AddAction(host);
        _itemsOnNodeViews[index].gameObject.SetActive(false);
    }
}
