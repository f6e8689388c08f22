/*
 * Runs a combat scene against the character that triggered it. StartSequence stages the enemy in
 * the letterbox, binds both sides to their UI and picks the music, then PlaySequence runs the
 * player in. The Fight or Run buttons, or DoSelectedAction (which fights), start a coroutine that
 * plays the strikes, hands out loot through the HUD callouts and finishes with EndSequence.
 * CleanUp puts the enemy back as it was before the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player fights the character that started the event, or runs from it. In a fight each side's
/// Strength is its health and each blow takes the striker's Damage less the other's Armor (at
/// least 1); the player strikes first. The loser loses the winner's blow in years of life and, if
/// it lives, flees to a neighbouring node.
/// </summary>
public class CombatEvent : EventSequence
{
    /// <summary>
    /// Raised only when the winning blow leaves the enemy dead.
    /// </summary>
    public event Action EnemyKilled;

    // Fame for beating an enemy, per point of its strength. Running costs half of it.
    private const int FamePerStrength = 5;

    /// <summary>
    /// Set from the source in StartSequence. The cast gives null for a source that is not a
    /// Character.
    /// </summary>
    private Character _enemy;
    /// <summary>
    /// Scale and facing are saved in StartSequence and restored in CleanUp.
    /// </summary>
    private Vector3 _enemyScale;
    private bool _enemyFacingLeft;
    private Vector2 _playerWait;
    private Vector2 _enemyWait;

    protected override void Initialize()
    {
        base.Initialize();
        // These letterbox spots are where each side waits during the fight.
        _playerWait = _letterbox.Find("PlayerWait").position;
        _enemyWait = _letterbox.Find("EnemyWait").position;
    }

    public override void StartSequence(IActionable source)
    {
        base.StartSequence(source);
        _enemy = _source as Character;

        _enemyScale = _enemy.transform.localScale;
        _enemyFacingLeft = _enemy.FacingLeft;
        _enemy.transform.localScale = new Vector3(_enemy.EventScale.x, _enemy.EventScale.y, 1f);
        _enemy.transform.position = _enemyWait;
        _enemy.FacingLeft = true;

        DataBinding.SetSourceInChildren(transform.Find("Player"), _player);
        DataBinding.SetSourceInChildren(transform.Find("Enemy"), _enemy);
        _player.ReportPropertyValues();
        _enemy.ReportPropertyValues();

        if (_enemy.IsBoss)
        {
            GameManager.Instance.ChangeMusicToTheme(GameManager.MusicChangeType.CombatBossBattle);
            SoundEffectsController.PlayBossSound(_enemy.BossClass);
        }
        else
        {
            GameManager.Instance.ChangeMusicToTheme(GameManager.MusicChangeType.Combat);
        }
    }

    public override void PlaySequence()
    {
        RunPlayer(_playerStart, _playerWait, 16f);
    }

    public void OnFightClicked()
    {
        if (_interactable)
        {
            // Cleared first, so repeated clicks start only one fight or run.
            _interactable = false;
            StartCoroutine(DoFight());
        }
    }

    public void OnRunClicked()
    {
        if (_interactable)
        {
            _interactable = false;
            StartCoroutine(DoRun());
        }
    }

    public override void DoSelectedAction()
    {
        // Enter fights; running needs the button.
        OnFightClicked();
    }

    protected override void CleanUp()
    {
        base.CleanUp();

        _enemy.FacingLeft = _enemyFacingLeft;
        _enemy.transform.localScale = _enemyScale;
        // The enemy goes back onto its node, not to the spot where it stood before.
        _enemy.transform.position = _enemy.HostNode.transform.position;
    }

    private IEnumerator DoFight()
    {
        // Each blow does at least 1. Example: Damage 5 against Armor 2 is 3 a blow, and against
        // Strength 10 that takes ceil(10 / 3) = 4 blows. Enemy Damage 4 against Armor 1 and
        // Strength 8 takes 3 blows, so 4 <= 3 fails and the enemy wins.
        int playerBlow = Mathf.Max(1, _player.Damage - _enemy.Armor);
        int enemyBlow = Mathf.Max(1, _enemy.Damage - _player.Armor);
        // Strength is floored at 1, so a side with none still needs one blow.
        int playerBlowsNeeded = Mathf.CeilToInt(Mathf.Max(1, _enemy.Strength) / (float)playerBlow);
        int enemyBlowsNeeded = Mathf.CeilToInt(Mathf.Max(1, _player.Strength) / (float)enemyBlow);
        // A tie goes to the player, who strikes first.
        bool playerWins = playerBlowsNeeded <= enemyBlowsNeeded;

        // At most two exchanges are shown before the last blow.
        int exchanges = Mathf.Min(Mathf.Min(playerBlowsNeeded, enemyBlowsNeeded) - 1, 2);
        // In the example, min(4, 3) - 1 = 2 exchanges play before the final blow. A one-blow fight
        // shows none.
        for (int i = 0; i < exchanges; i++)
        {
            yield return StartCoroutine(DoStrike(_player, _enemy));
            yield return StartCoroutine(DoStrike(_enemy, _player));
        }

        CalloutHost calloutHost = GameManager.Instance.HudCalloutHost;

        if (playerWins)
        {
            yield return StartCoroutine(DoStrike(_player, _enemy));

            // The loser loses only one of the winner's blows in years, given as negative Lifespan
            // loot.
            Loot lifeLoss = LootFactory.Create(StatBonusType.Lifespan, -playerBlow);
            Callout callout = calloutHost.Add(lifeLoss);
            yield return callout.GrowUp(_enemy.transform);
            yield return new WaitForSeconds(0.4f);
            Destroy(callout.gameObject);
            _enemy.ReceiveLoot(lifeLoss);

            // Read after the loot lands, since it decides both the kill bonus and whether the
            // enemy flees.
            bool killed = _enemy.Dead;
            if (killed && EnemyKilled != null)
            {
                EnemyKilled();
            }

            _player.PlayVictory();
            CharacterAbilities abilities = _player.Abilities;
            float fameBonus = abilities.CombatWinFameBonus + (killed ? abilities.CombatKillFameBonus : 0f);
            // Example: Strength 10 with bonuses totalling 0.2 gives round(5 * 10 * 1.2) = 60 fame.
            yield return calloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, Mathf.RoundToInt(FamePerStrength * _enemy.Strength * (1f + fameBonus))), _enemy.transform);

            // StealPercent is a fraction of the enemy's money. If it rounds to 0, nothing is
            // taken.
            int stolen = Mathf.RoundToInt(_enemy.Money * abilities.StealPercent);
            if (stolen > 0)
            {
                _enemy.Money -= stolen;
                yield return calloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Money, stolen), _enemy.transform);
            }

            if (abilities.LifeStealValue != 0)
            {
                yield return calloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Lifespan, abilities.LifeStealValue), _enemy.transform);
            }

            if (!killed)
            {
                SetFleeTarget(_enemy);
            }
        }
        else
        {
            yield return StartCoroutine(DoStrike(_enemy, _player));

            yield return calloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Lifespan, -enemyBlow), null);
            _enemy.PlayVictory();

            if (!_player.Dead)
            {
                SetFleeTarget(_player);
            }
        }

        yield return new WaitForSeconds(0.5f);
        EndSequence();
    }

    private IEnumerator DoStrike(Character attacker, Character defender)
    {
        attacker.PlayAttack();
        yield return new WaitForSeconds(0.2f);
        defender.PlayRecoil();
        SoundEffectsController.PlayRandomDmgSound();
        yield return new WaitForSeconds(0.3f);
    }

    private IEnumerator DoRun()
    {
        // Example: Strength 10 with a 0.2 discount costs round(5 * 10 / 2 * 0.8) = 20 fame.
        int cost = Mathf.RoundToInt(FamePerStrength * _enemy.Strength / 2f * (1f - _player.Abilities.CombatRunFameDiscount));
        // Capped at the player's fame, so running takes no more than the player has.
        cost = Mathf.Min(cost, _player.Fame);
        if (cost > 0)
        {
            yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, -cost), null);
        }

        // After running, it is the player, not the enemy, who moves away.
        SetFleeTarget(_player);
        SoundEffectsController.PlayRandomFootStepSound();
        yield return RunPlayer(_playerStart, 16f);
        EndSequence();
    }

    // Character moves the runner there once the event has closed.
    private void SetFleeTarget(Character runner)
    {
        List<Node> nodes = new List<Node>();
        foreach (Node node in runner.HostWorldArea.GetNeighbors(runner.HostNode))
        {
            if (node.CharacterCanMoveTo(runner))
            {
                nodes.Add(node);
            }
        }

        // With no reachable neighbour, no target is set and the runner stays put.
        if (nodes.Count > 0)
        {
            runner.Controller.TargetNode = nodes[UnityEngine.Random.Range(0, nodes.Count)];
        }
    }
}
