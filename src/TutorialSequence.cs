/*
 * Base for tutorial steps. Awake caches the player, the enclosing world and the area, and creates
 * a hidden callout arrow that Start registers with the HUD. Initialize subscribes to skip and
 * player target changes, and OnDisable undoes both. EndTutorial closes open UI, waiting for the
 * event view to close first if needed, then clears the tutorial flag, shows a completion message
 * and starts the main world.
 */
using UnityEngine;

/// <summary>
/// Allows for different tutorial sequences to be run by the tutorial system
/// </summary>
public abstract class TutorialSequence : MonoBehaviour
{
    protected Player _player;
    /// <summary>
    /// When non-empty, choosing a node other than the forced target is rejected, and this text is
    /// shown as a toast.
    /// </summary>
    protected string _disallowedMessage;

    private TutorialWorld _world;
    protected TutorialWorldArea _worldArea;

    public Callout _targetArrowPrefab;
    protected Callout _targetArrow;

    protected virtual void Awake() {
        _player = GameManager.Instance.Player;
        _world = transform.root.GetComponent<TutorialWorld>();
        _worldArea = GetComponent<TutorialWorldArea>();

        _targetArrow = Object.Instantiate<Callout>(_targetArrowPrefab);
        _targetArrow.gameObject.SetActive(false);
    }

    public virtual void Initialize() {
        // Must run after Awake, since it uses the cached _world and _player.
        _world.TutorialSkipped += this.EndTutorial;
        (_player.Controller as CharacterControllerHuman).TargetNodeChanged += OnPlayerTargetNodeChanged;
    }

    protected virtual void Start() {
        GameManager.Instance.HudCalloutHost.Add(_targetArrow);
    }

    private void OnPlayerTargetNodeChanged(Node targetNode) {
        // The choice is undone only when a message is set, a forced target exists, and the player
        // picked a different non-null node; picking null or the forced node itself is allowed.
        if (!string.IsNullOrEmpty(_disallowedMessage) && GameManager.Instance.ForcedPlayerTarget != null && targetNode != null && targetNode != GameManager.Instance.ForcedPlayerTarget) {
            ShowDisallowedAction();
            _player.Controller.TargetNode = null;
        }
    }

    protected void ShowDisallowedAction() {
        GameManager.Instance.Toaster.Show(I2.Loc.ScriptLocalization.Get("Tutorial"), _disallowedMessage, MessageBox.GetIcon(IconType.MessageBasic), string.Empty, false);
    }

    protected virtual void OnDisable() {
        _world.TutorialSkipped -= this.EndTutorial;
        (_player.Controller as CharacterControllerHuman).TargetNodeChanged -= OnPlayerTargetNodeChanged;
    }

    protected void EndTutorial() {
        MessageBox.Close();
        
        if (_targetArrow)
            _targetArrow.gameObject.SetActive(false);

        EventView eventView = GameManager.Instance.EventView;
        //If the event view is open, we will wait for it to close, else just straight to the tutorial ended logic
        if (eventView.Active) {
            eventView.ActiveChanged += EndTutorialEventActiveChanged;
            eventView.ForceClose();
        } else {
            TutorialEnded();
        }
    }

    void EndTutorialEventActiveChanged(bool active) {
        if (!active) {
            GameManager.Instance.EventView.ActiveChanged -= EndTutorialEventActiveChanged;
            TutorialEnded();
        }
    }

    void TutorialEnded() {
        GameControl.Instance.Tutorial = false;
        MessageBox.Show(I2.Loc.ScriptLocalization.Get("TUTORIAL COMPLETE!"), I2.Loc.ScriptLocalization.Get("TUTORIAL COMPLETE! Message"), MessageBox.GetIcon(IconType.CheckMark));
        GameManager.Instance.StartGameWorld();
    }
}
