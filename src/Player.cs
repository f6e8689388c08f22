/*
 * The player hero, with a home town, item-driven turn actions, queued life-stage milestones,
 * trait-slot replacement and appearance inherited from two parents. HasAction and DoAction test
 * the same four cases in the same priority order: repair while advancing, map knowledge, airship
 * summoning, then a pending life stage at turn start. DoAction starts a coroutine for the first
 * case that holds, and that coroutine reports completion directly or, for the airship, from the
 * special event's callback. Setting CurrentLifeStage only queues a stage, and DoPlayLifeStageUp
 * applies it. Saving writes the home town's position, and loading resolves it back to a node.
 */
using System;
using System.Collections;
using System.IO;

using I2.Loc;

using UnityEngine;

public class Player : Hero
{
    /// <summary>
    /// Stage waiting to be applied. While it differs from _currentLifeStage, a milestone cinematic
    /// is due at the next turn start.
    /// </summary>
    private LifeStage _pendingLifeStage;
    /// <summary>
    /// Trait held while the replacement message box is open. TraitReplacementChosen consumes and
    /// clears it.
    /// </summary>
    private Equipment _pendingTrait;

    public Town HomeTown { get; set; }
    
    public override LifeStage CurrentLifeStage
    {
        get 
        {
            return base.CurrentLifeStage;
        }

        // The setter leaves the current stage untouched and only records the request. A value
        // equal to the current stage leaves any earlier pending value in place.
        set 
        {
            if (_currentLifeStage != value)
            {
                _pendingLifeStage = value;
            }
        }
    }
    
    protected override void InitializeInternal()
    {
        base.InitializeInternal();

        Strength = 1;
        Money = 0;
        Damage = 5;

        // Queuing Child means that if the base initialization leaves a different current stage,
        // the next turn start plays a milestone into Child.
        _pendingLifeStage = LifeStage.Child;
    }

    /// <summary>
    /// Re-runs the same initialization a new player gets, resetting strength, money, damage and the
    /// pending stage.
    /// </summary>
    public void Reset()
    {
        InitializeInternal();
    }

    public override bool HasAction()
    {
        // && binds tighter than ||, so the repair case needs the Advancing state, map knowledge
        // and airship apply in any state, and the life-stage case needs TurnStarting.
        return GameManager.Instance.State == GameManager.GameState.Advancing && Abilities.RepairValue != 0 ||
            Abilities.MapKnowledge || Abilities.SummonAirship ||
            (GameManager.Instance.State == GameManager.GameState.TurnStarting && _pendingLifeStage != _currentLifeStage);
    }

    public override void DoAction()
    {
        if (GameManager.Instance.State == GameManager.GameState.Advancing && Abilities.RepairValue != 0)
        {
            StartCoroutine(TryRepair());
        }
        else if (Abilities.MapKnowledge)
        {
            // Only the first slot carrying map knowledge is used, and the break keeps one action
            // from consuming more than one item.
            for (int i = 0; i < Equipment.Length; ++i)
            {
                if (Equipment[i] && Equipment[i].MapKnowledge)
                {
                    StartCoroutine(TryRevealMap(i));
                    break;
                }
            }
        }
        else if (Abilities.SummonAirship)
        {
            for (int i = 0; i < Equipment.Length; ++i)
            {
                if (Equipment[i] && Equipment[i].SummonAirship)
                {
                    StartCoroutine(TrySummonAirship(i));
                    break;
                }
            }
        }
        else if (GameManager.Instance.State == GameManager.GameState.TurnStarting && _pendingLifeStage != _currentLifeStage)
        {
            // An inactive player object has its world area cell opened before the cinematic
            // starts.
            if (!gameObject.activeInHierarchy)
            {
                HostWorldArea.Open(WorldAreaCoords);
            }
            StartCoroutine(DoPlayLifeStageUp());
        }
        else
        {
            ReportActionComplete();
        }
    }

    private IEnumerator TrySummonAirship(int equipmentIndex)
    {
        Equipment Conch = Equipment[equipmentIndex];
        if (Conch.SummonAirship)
        {
            // An item with SummonAirship that is not a Conch starts no event.
            if (Conch.Type == EquipmentType.Conch)
            {
                PlayVictory();

                SoundEffectsController.Play(SoundType.AirshipWhistle, 1.0f, 1f);
                RemoveEquipment(equipmentIndex);
                // The handler is attached before DoEvent so the event's completion cannot be
                // missed.
                GameManager.Instance.SpecialEventManager.ActionComplete += OnAirshipComplete;
                GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Airship1, gameObject);
                // Completion is not reported here. OnAirshipComplete reports it when the event
                // finishes.
                yield return new WaitForSeconds(1);
            }
            else
            {
                ReportActionComplete();
            }
        }
        else
        {
            ReportActionComplete();
        }
    }

    private void OnAirshipComplete(IActionable obj)
    {
        // Unsubscribing first makes this handler run once, so later special events do not report
        // this action again.
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnAirshipComplete;
        ReportActionComplete();
    }

    private IEnumerator TryRevealMap(int equipmentIndex)
    {
        Equipment map = Equipment[equipmentIndex];
        if (map.MapKnowledge)
        {
            // Map1 opens only the area the player is in, while Map2 opens every non-null area in
            // the world.
            if (map.Type == EquipmentType.Map1)
            {
                PlayVictory();

                SoundEffectsController.Play(SoundType.Book, 1, 1);
                HostWorldArea.OpenAll();
                RemoveEquipment(equipmentIndex);
                yield return new WaitForSeconds(1);
            }
            else if (map.Type == EquipmentType.Map2)
            {
                PlayVictory();

                SoundEffectsController.Play(SoundType.Book, 1, 1);
                for (int i = 0; i < GameManager.Instance.World.WorldAreas.Length; i++)
                {
                    if (GameManager.Instance.World.WorldAreas[i])
                    {
                        GameManager.Instance.World.WorldAreas[i].OpenAll();
                    }
                }
                RemoveEquipment(equipmentIndex);
                yield return new WaitForSeconds(1);
            }
        }

        // Reached for any map-knowledge item, including types other than Map1 and Map2, so the
        // action still completes.
        ReportActionComplete();
    }

    private IEnumerator TryRepair()
    {
        if (Abilities.RepairValue != 0)
        {
            TownImprovement improvement = HostNode.GetComponent<TownImprovement>();
            // Repair applies only on a node with a TownImprovement whose Life is set, and never on
            // a BuildLocation.
            if (Abilities.RepairValue != 0 && improvement != null && improvement.Life != null && !(HostNode is BuildLocation))
            {
                // The callout only shows the bonus. The lifespan changes after the animation, for
                // example 10 plus a RepairValue of 3 gives 13.
                Callout repairCallout = GameManager.Instance.WorldCalloutHost.Add(LootFactory.Create(StatBonusType.Lifespan, Abilities.RepairValue));

                PlayAttack();
                SoundEffectsController.Play(SoundType.Repairing, 1f, 1f);

                yield return new WaitForSeconds(0.25f);
                yield return repairCallout.GrowUp(HostNode.transform);
                yield return new WaitForSeconds(0.4f);

                Destroy(repairCallout.gameObject);
                improvement.Life.Lifespan += Abilities.RepairValue;
            }
        }

        ReportActionComplete();
    }

    private IEnumerator DoPlayLifeStageUp()
    {
        CameraController cameraController = GameManager.Instance.CameraController;
        HostWorldArea.Open(WorldAreaCoords);
        GameManager.Instance.ClosePanels();

        // Saves the camera state that PopState restores after the toast.
        cameraController.PushState();
        cameraController.UseWorldOffset = false;
        cameraController.TargetPosition = transform.position;
        cameraController.TargetSize = 2.3f;

        SoundEffectsController.Play(SoundType.Milestone, 1f, 1f);
        // Holds the cinematic until the camera has reached the player.
        while (cameraController.Moving)
        {
            yield return null;
        }

        // Computed before _currentLifeStage is overwritten, since afterwards both indices would
        // match and give 0. For example, stored strengths of 1 and 3 give a change of 2.
        int strengthChange = _lifeStageStrengths[(int)_pendingLifeStage] - _lifeStageStrengths[(int)_currentLifeStage];

        _currentLifeStage = _pendingLifeStage;
        PlayVictory();
        RefreshLifeStageAppearance();
        PlayEffect();
        // _pendingLifeStage now equals the current stage, so the title names the stage just
        // reached.
        _gameManager.Toaster.Show(ScriptLocalization.Get(_pendingLifeStage.ToString()) + ScriptLocalization.Get("Milestone"),
                                    ScriptLocalization.Get("Milestone Message"), LootFactory.GetIcon(StatBonusType.Strength), strengthChange.ToString(), false);

        yield return new WaitForSeconds(1.5f);

        yield return cameraController.PopState();
        GameManager.Instance.RefreshGUI();

        // Strength is granted only after the camera returns, through the HUD callout.
        yield return _gameManager.HudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Strength, strengthChange), null);

        OnMilestoneCinematicComplete();
    }

    private void OnMilestoneCinematicComplete()
    {
        ReportActionComplete();
    }

    /// <summary>
    /// Returns the Coroutine so a caller can yield until the trait has been handled.
    /// </summary>
    public Coroutine ChooseTraitToReplace(Equipment trait)
    {
        return StartCoroutine(DoTraitChoice(trait));
    }

    private IEnumerator DoTraitChoice(Equipment trait)
    {
        // Waits one frame before inspecting the slots.
        yield return null;
        
        if (trait.IsTrait && Trait1 != null && Trait2 != null)
        {
            // The prompt is skipped only when the new trait's type equals the types in both slots.
            // In that case the trait falls through to ReceiveLoot.
            if (trait.Type != Trait1.Type || trait.Type != Trait2.Type) 
            {
                _pendingTrait = trait;
                // Button order matters: index 0 replaces Trait1, 1 replaces Trait2 and 2
                // ("Neither") discards the trait in TraitReplacementChosen.
                MessageBox.Show(trait.GetName(), 
                    "Your trait slots are full. Which trait do you want to replace?", TraitReplacementChosen, trait.CalloutIcon, new string[] { Trait1.GetName(), Trait2.GetName(), "Neither" });

                while (MessageBox.IsOpenAndBlocking)
                {
                    yield return null;
                }

                // Ends here so ReceiveLoot is not also called. The choice is applied only by the
                // callback.
                yield break;
            }
        }
        
        ReceiveLoot(trait);
    }
    
    private void TraitReplacementChosen(int index)
    {
        // Writes to the GameManager's player rather than to this instance.
        Player player = GameManager.Instance.Player;
        
        switch (index)
        {
            case 0:
                player.Trait1 = _pendingTrait;
                break;
            case 1:
                player.Trait2 = _pendingTrait;
                break;
            case 2:
            default:
                break;
        }
        _pendingTrait = null;
    }

    public void BlendGenes(Hero parent1, Hero parent2)
    {
        // If parent1 is not male it is treated as the female parent, so two non-male parents keep
        // their given order.
        Hero femaleParent = parent1;
        Hero maleParent = parent2;
        if (parent1.Gender == Gender.Male)
        {
            femaleParent = parent2;
            maleParent = parent1;
        }

        // Sex parts
        if (Gender == Gender.Female)
        {
            // Head, eyes and mouth come from the parent whose gender matches this player's.
            SetVariantIndex(CharacterRigPart.Head, femaleParent.GetVariantIndex(CharacterRigPart.Head));
            Rig.SetPart(CharacterRigPart.Eyes_Neutral, femaleParent.Rig.GetPart(CharacterRigPart.Eyes_Neutral).sprite);
            Rig.SetPart(CharacterRigPart.Mouth_Neutral, femaleParent.Rig.GetPart(CharacterRigPart.Mouth_Neutral).sprite);
        }
        else
        {
            SetVariantIndex(CharacterRigPart.Head, maleParent.GetVariantIndex(CharacterRigPart.Head));
            Rig.SetPart(CharacterRigPart.Eyes_Neutral, maleParent.Rig.GetPart(CharacterRigPart.Eyes_Neutral).sprite);
            Rig.SetPart(CharacterRigPart.Mouth_Neutral, maleParent.Rig.GetPart(CharacterRigPart.Mouth_Neutral).sprite);
        }

        // Ears
        if (UnityEngine.Random.value > 0.5f)
        {
            // Random.value above 0.5 picks parent1's ear, otherwise parent2's.
            Rig.SetPart(CharacterRigPart.Ear, parent1.Rig.GetPart(CharacterRigPart.Ear).sprite);
        }
        else
        {
            Rig.SetPart(CharacterRigPart.Ear, parent2.Rig.GetPart(CharacterRigPart.Ear).sprite);
        }
        
        // Noses
        if (UnityEngine.Random.value > 0.5f)
        {
            SetVariantIndex(CharacterRigPart.Nose, parent1.GetVariantIndex(CharacterRigPart.Nose));
        }
        else
        {
            SetVariantIndex(CharacterRigPart.Nose, parent2.GetVariantIndex(CharacterRigPart.Nose));
        }

        // Skin color!
        float value = UnityEngine.Random.value;
        // 10% parent1's skin, 10% parent2's, and 80% a random blend between them. For example, a
        // value of 0.15 picks parent2.
        if (value < 0.1f)
        {
            Rig.SkinColor = parent1.Rig.SkinColor;
        }
        else if (value < 0.2f)
        {
            Rig.SkinColor = parent2.Rig.SkinColor;
        }
        else
        {
            Rig.SkinColor = Color.Lerp(parent1.Rig.SkinColor, parent2.Rig.SkinColor, UnityEngine.Random.value);
        }

        // Hair color!
        value = UnityEngine.Random.value;
        // Same 10/10/80 split as skin colour, applied to hair.
        if (value < 0.1f)
        {
            HairColor = parent1.HairColor;
        }
        else if (value < 0.2f)
        {
            HairColor = parent2.HairColor;
        }
        else
        {
            HairColor = Color.Lerp(parent1.HairColor, parent2.HairColor, UnityEngine.Random.value);
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // Syncing the pending stage to the loaded stage stops a loaded game from replaying a
        // milestone.
        _pendingLifeStage = _currentLifeStage;
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        // The home town is stored by world position. LoadConnections reads x then y in this same
        // order.
        writer.Write(HomeTown.transform.position.x);
        writer.Write(HomeTown.transform.position.y);
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        Vector2 position = new Vector2(reader.ReadSingle(), reader.ReadSingle());

        // The cast gives null if the node at that position is not a Town.
        HomeTown = HostWorldArea.HostWorld.GetNode(position) as Town;
    }
}
