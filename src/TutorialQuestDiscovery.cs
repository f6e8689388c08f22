using System.Collections;
using UnityEngine;
using I2.Loc;

// Triggers the discovery sequence for Tutorial Quests
public class TutorialQuestDiscovery : MonoBehaviour, IActionable {

    /// <summary>
    /// Raised only when the quests message box is closed, not when the coroutine finishes, so
    /// listeners can resume before the camera has popped back.
    /// </summary>
    public event System.Action<IActionable> ActionComplete;

    private WorldArea _worldArea;
    private Ruin _ruin;
    private CameraController _cameraController;

	void Awake () {
        _worldArea = GetComponent<WorldArea>();
        _ruin = _worldArea.GetComponentInChildren<Ruin>();
        _cameraController = GameManager.Instance.CameraController;
	}

    /// <summary>
    /// IActionable: Returns true if there are any map actions available, actions are defined in DoAction.
    /// </summary>
    /// <returns>True if there are any map actions available, what these actions are that are available are defined in DoAction</returns>
    public bool HasAction() {
        return true;
    }

    public void DoAction() {
        StartCoroutine(ShowQuest());
    }
    IEnumerator ShowQuest() {
        // Opens the area around the ruin first so the camera pans onto uncovered ground.
        _worldArea.Open( _ruin.WorldAreaCoords);
        _cameraController.PushState();
        _cameraController.TargetPosition = _ruin.transform.position;

        // Waits until the pan has finished before showing the message, so the box never appears
        // mid-flight.
        while (_cameraController.Moving)
            yield return null;

        MessageBox.Show(ScriptLocalization.Get("Quests"), ScriptLocalization.Get("QUESTS Message"), OnQuestsMessageClosed, LootFactory.GetIcon(StatBonusType.Fame));

        // The camera stays on the ruin for three seconds whether or not the message box is still
        // open.
        yield return new WaitForSeconds(3f);

        // Restores the camera state pushed above; each push here is paired with exactly one pop.
        yield return _cameraController.PopState();
    }

    void OnQuestsMessageClosed() {
        if (ActionComplete != null)
            ActionComplete(this);
    }
}
