/*
 * Shows floating callouts for loot and other rewards on a canvas, and plays the animation that
 * carries loot to the player. Awake caches the root canvas's world camera, and every Add overload
 * passes it to the callouts it parents here. GiveToPlayer is the entry point: it may scale up gold
 * before DoGiveToPlayer runs. If this host is inactive, the loot is handed over at once with no
 * animation. DoGiveToPlayer flies a callout from its source to a sidebar or fame panel slot and
 * then grants the loot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalloutHost : MonoBehaviour
{
  public GameObject Callout;

  private Camera _camera;

  void Awake()
  {
    // The root object must carry a Canvas; callouts added later use its world camera to place
    // themselves.
    _camera = transform.root.GetComponent<Canvas>().worldCamera;
  }

  public Callout Create()
  {
    return Instantiate(Callout).GetComponent<Callout>();
  }

  public void Add(Callout callout)
  {
    var rect = callout.transform as RectTransform;
    // Passing false keeps the prefab's local layout values instead of preserving its world
    // position under the new parent.
    rect.SetParent(transform, false);
    callout.Camera = _camera;
  }

  public Callout Add(StatBonusType bonusType, string text = "")
  {
    // The icon is looked up from the bonus type, and the text defaults to an empty string rather
    // than null.
    return Add(LootFactory.GetIcon(bonusType), text);
  }

  public Callout Add(Sprite icon, string text = null)
  {
    var result = Create();
    result.Icon = icon;
    result.Text = text;
    Add(result);

    return result;
  }

  public Callout Add(Loot loot)
  {
    var result = Create();
    // Puts the callout and all its children on the host's layer.
    result.transform.ChangeLayersRecursively(gameObject.layer);
    result.SetContent(loot);
    Add(result);

    return result;
  }

  public Coroutine GiveToPlayer(Loot loot, Transform source = null)
  {
    // With no source given, the callout starts from the player.
    if (source == null)
    {
      source = GameManager.Instance.Player.transform;
    }

    Coroutine result = null;

    var player = GameManager.Instance.Player;
    var statBonus = loot as StatBonus;
    var equipment = loot as Equipment;

    if (statBonus != null)
    {
      // A nonzero gold mine bonus rules out the farm bonus, even when the player is not on a gold
      // mine. The bonus changes the loot's own Value, truncated to an int. For example, Value 10
      // with bonus 0.25 becomes 12.
      if (player.Abilities.GoldMineBonus != 0)
      {
        if ((player.HostNode as GoldMine != null) && statBonus.Value > 0)
        {
          statBonus.Value += (int)(statBonus.Value * player.Abilities.GoldMineBonus);
        }
      }
      else if ((player.Abilities.FarmGoldBonus != 0) && (player.HostNode as Farm != null)
          && (statBonus.Value > 0))
      {
        statBonus.Value += (int)(statBonus.Value * player.Abilities.FarmGoldBonus);
      }
    }

    // The callout coroutine needs an active host. An inactive host falls back to a trait choice
    // when both trait slots are full, or grants the loot at once and returns null.
    if (gameObject.activeInHierarchy)
    {
      result = StartCoroutine(DoGiveToPlayer(loot, source));
    }
    else if ((equipment != null) && equipment.IsTrait && (player.Trait1 != null) && (player.Trait2 != null))
    {
      result = player.ChooseTraitToReplace(equipment);
    }
    else
    {
      GameManager.Instance.Player.ReceiveLoot(loot);
    }

    return result;
  }

  private IEnumerator DoGiveToPlayer(Loot loot, Transform sourceTransform)
  {
    var callout = Add(loot);
    callout.Offset = new Vector2(0, 1);

    var statBonus = loot as StatBonus;
    if (statBonus != null)
    {
      SoundEffectsController.PlayStatBonusSound(statBonus);
    }
    else
    {
      var equipment = loot as Equipment;
      if (equipment != null)
      {
        if (equipment.Type == EquipmentType.Idol)
        {
          SoundEffectsController.Play(SoundType.PickupIdol);
        }
        else
        {
          SoundEffectsController.Play(SoundType.PickupItem);
        }
      }
    }

    // Grows out of the source and pulses, then gold shrinks back into the source instead of flying
    // to a panel.
    yield return callout.GrowUp(sourceTransform);
    yield return callout.Scaler.Pulse();

    if ((statBonus != null) && (statBonus.Type == StatBonusType.Gold))
    {
      yield return callout.ShrinkDown(sourceTransform);
    }
    else
    {
      var player = GameManager.Instance.Player;
      var famePanel = GameManager.Instance.FamePanel;
      var sidebar = GameManager.Instance.Sidebar;

      // Find the target for the loot
      LootCalloutTarget lootTarget = null;
      // Fame flies to the fame panel; any other loot goes to the sidebar slot chosen for it.
      if ((statBonus != null) && (statBonus.Type == StatBonusType.Fame))
      {
        famePanel.SlidingPanel.Open = true;
        lootTarget = famePanel.CalloutTarget;
      }
      else
      {
        sidebar.SlidingPanel.Open = true;
        lootTarget = sidebar.GetLootTarget(loot);
      }

      var equipment = loot as Equipment;
      if (lootTarget != null)
      {
        yield return callout.MoveTo(lootTarget.transform, Vector2.up / 2f);
        yield return callout.ShrinkDown(lootTarget.transform);

        // Give loot to player
        if ((equipment != null) && equipment.IsTrait)
        {
          // A trait is not received directly; the coroutine waits for the player to pick which
          // trait to replace.
          yield return player.ChooseTraitToReplace(equipment);
        }
        else
        {
          player.ReceiveLoot(loot);
        }
      }
      else if ((equipment != null) && !equipment.IsTrait)
      {
        // Unexpected case - give the player the loot, which will create display on the character
        yield return callout.ShrinkDown(player.HostNode.transform);
        player.HostNode.AddLoot(loot);
      }
      else if (statBonus != null)
      {
        // A bonus with no panel to fly to (Armor) is granted all the same.
        player.ReceiveLoot(loot);
      }

      // The callout is destroyed on every non-gold path, including when no loot was granted.
      Destroy(callout.gameObject);

      // Close sidebar and fame panel if event view is active.
      if (GameManager.Instance.EventView.Active)
      {
        // Waits briefly before closing the panels that this coroutine opened.
        yield return new WaitForSeconds(0.4f);
        famePanel.SlidingPanel.Open = false;
        sidebar.SlidingPanel.Open = false;
      }
    }
  }
}
