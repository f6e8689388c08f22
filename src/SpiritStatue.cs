/*
 * Turns a discovered statue into a boss encounter once the player is strong enough. On each year
 * change it checks the player's strength and the area's discovery. The first time both pass, it
 * spawns the area's boss on the statue, adds a discovered kill-boss quest and queues itself as an
 * action. DoAction plays the statue's special event during turn start and reports completion once
 * the event manager signals back.
 */
using UnityEngine;

public class SpiritStatue : ClearableNode {
    
    protected override void Awake() {
        base.Awake();

        GameManager.Instance.YearChanged += OnYearChanged;
    }

    protected override void OnDestroy() {
        GameManager.Instance.YearChanged -= OnYearChanged;

        base.OnDestroy();
    }

    public override void DoAction() {
        if (GameManager.Instance.State == GameManager.GameState.TurnStarting) {
            GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
            GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.SpiritStatue, gameObject);
        }
        else if (Characters.Contains(_player)) {
            ReportActionComplete();
        }
    }

    private void OnDiscoveryComplete(IActionable obj) {
        // Unsubscribing first means each DoEvent call completes this node only once.
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
        ReportActionComplete();
    }

    private void OnYearChanged(int currentYear) {
        // Cleared keeps the boss from spawning again in later years.
        if (!Cleared && _player.Strength >= RequiredStrength && HostWorldArea.IsDiscovered) {

            Cleared = true;
            HostWorldArea.SpawnBoss();
            HostWorldArea.Boss.HostNode = this;
            HostWorldArea.Boss.gameObject.transform.position = gameObject.transform.position;
            HostWorldArea.Boss.gameObject.SetActive(true);
            Quest killBossQuest = QuestFactory.CreateKillBoss(HostWorldArea.Boss, HostWorldArea.Difficulty);
            killBossQuest.Discovered = true;
            GameManager.Instance.QuestManager.AddQuest(killBossQuest, HostWorldArea, true);
            GameManager.Instance.AddAction(this);
        }
    }

    public override string GetName() {
        return GetTypeName();
    }
}
