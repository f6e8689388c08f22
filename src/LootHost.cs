/*
 * Component on a map object that holds one Loot under a Node and hands it to the player when its
 * action runs. DoAction starts a coroutine that looks up the parent Node, gives items through the
 * HUD callout one at a time, and raises ActionComplete at the end. A loot pack is opened entry by
 * entry: entries the player can take are given, the rest go back on the node as new hosts, and the
 * pack's own host is then removed.
 */
using System.Collections;
using I2.Loc;
using System;
using UnityEngine;

/// <summary>  
/// Script placed at a node to hold loot until it is given to the player.
/// </summary>
public class LootHost : MonoBehaviour, IActionable
{
    private Loot _loot;

    #region Events

    public event Action<IActionable> ActionComplete;
    public event Action Destroyed;

    #endregion

    public Loot Loot
    {
        get { return _loot; }
        set
        {
            _loot = value;
            // Before Awake has run, Renderer is null and the sprite is not applied.
            if (_loot != null && Renderer != null)
            {
                Renderer.sprite = _loot.WorldIcon;
            }
        }
    }

    public SpriteRenderer Renderer { get; private set; }
    public Scaler Scaler { get; private set; }

    public bool HasAction()
    {
        return true;
    }

    public void DoAction()
    {
        StartCoroutine(this.DoGiveLoot());
    }

    // Coroutine

    IEnumerator DoGiveLoot()
    {
        // Without a parent Node nothing is given, but ActionComplete still fires.
        Node host = null;
        if (transform.parent != null)
        {
            host = transform.parent.GetComponent<Node>();
        }
        if (host != null)
        {
            LootPack lp = Loot as LootPack;
            if (lp != null)
            {
                Renderer.enabled = false;

                // This runs before the loop so that an empty Book2 or Book3 pack has an entry to
                // give.
                PopulateRandomBookContent(lp);

                for (int i = 0; i < lp.Loot.Count; ++i)
                {
                    int lootIndex = GameManager.Instance.Player.GetAvailableLootIndex(lp.Loot[i]);
                    // A negative index sends the entry back to the node as a new host instead of
                    // to the player.
                    if (lootIndex >= 0)
                    {
                        if (GameManager.Instance.Player.Abilities.GraveStoneBonus != 0f && lp.Type == LootPackType.Gravestone)
                        {
                            StatBonus sb = lp.Loot[i] as StatBonus;
                            if (sb != null && sb.Value > 0)
                            {
                                // Example: a bonus of 0.5 on a value of 100 adds 50, giving 150.
                                // Only positive stat bonuses from Gravestone packs grow.
                                sb.Value += (int)(sb.Value * GameManager.Instance.Player.Abilities.GraveStoneBonus);
                            }
                        }

                        // Yielding waits for the callout to finish, so entries are given one after
                        // another.
                        yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(lp.Loot[i], null);
                    }
                    else
                    {
                        LootHost lh = LootFactory.CreateHost(lp.Loot[i]);
                        host.AddLoot(lh);
                    }
                }
                host.RemoveLoot(this);
            }
            else
            {
                // If the single loot cannot be taken, the host stays on the node and stays
                // visible.
                int lootIndex = GameManager.Instance.Player.GetAvailableLootIndex(Loot);
                if (lootIndex >= 0)
                {
                    Renderer.enabled = false;
                    yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(Loot, null);
                    host.RemoveLoot(this);
                }
            }
        }
        if (ActionComplete != null)
        {
            ActionComplete(this);
        }
    }

    /// <summary>
    /// Fills only empty Book2 and Book3 packs. Book2 gets a rarity 0 trait and Book3 gets one of
    /// rarity 1 or 2.
    /// </summary>
    void PopulateRandomBookContent(LootPack lp)
    {
        if (lp.Type == LootPackType.Book2 || lp.Type == LootPackType.Book3)
        {
            if (lp.Loot.Count <= 0)
            {
                int rarity = 0;
                if (lp.Type == LootPackType.Book3)
                {
                    rarity = UnityEngine.Random.Range(1, 3);
                }
                lp.Loot.Clear();
                lp.Loot.Add(LootFactory.RandomTrait(rarity));
            }
        }
    }

    #region MonoBehaviour

    void Awake()
    {
        Renderer = GetComponent<SpriteRenderer>();
        Scaler = GetComponent<Scaler>();
    }

    void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed();
        }
    }

    #endregion
}
