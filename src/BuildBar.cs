/*
 * Fills a panel with one build button for each node type the player's current node can build into.
 * The title depends on whether that node is a build location or an upgradable one. When a button
 * reports a build, the panel closes, and NodeBuilt is raised unless the result is a bare build
 * location.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildBar : MonoBehaviour
{
    //Building prefab for the new building said button will add to a node when pressed. This means individual building prefabs are 1:1 with build button prefabs.
    public GameObject BuildButtonPrefab;

    Transform _buildButtonsParent;
    Text _titleText;

    public SlidingPanel SlidingPanel { get; set; }

    public event System.Action NodeBuilt;

    void Awake() {
        _buildButtonsParent = transform.Find("BuildButtons");
        SlidingPanel = GetComponent<SlidingPanel>();
        _titleText = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Runs each time the bar is shown, so the buttons are rebuilt from the current host node.
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during this loop.
    /// </summary>
    void OnEnable() {
        //destroy any currently existing
        for (int i = 0; i < _buildButtonsParent.childCount; i++)
            Destroy(_buildButtonsParent.GetChild(i).gameObject);

        Player player = GameManager.Instance.Player;
        if (player.HostNode != null) {
            TownImprovement improvement = player.HostNode.GetComponent<TownImprovement>();
            if (improvement != null) {
                if (improvement.GetNodeType() == NodeType.BuildLocation)
                    _titleText.text = I2.Loc.ScriptLocalization.Get("Build Options");
                else
                    _titleText.text = I2.Loc.ScriptLocalization.Get("Upgrade Options");
                for (int i = 0; i < improvement.BuildsInto.Length; i++) {
                    //create the button
                    BuildButton buildButton = Instantiate(BuildButtonPrefab).GetComponent<BuildButton>();
                    buildButton.NodeType = improvement.BuildsInto[i];
                    // Passing false keeps the prefab's local layout under the parent instead of
                    // preserving its world position.
                    buildButton.transform.SetParent(_buildButtonsParent, false);
                    buildButton.NodeBuilt += OnNodeBuilt;
                }
            }
        }
    }

    void OnNodeBuilt(BuildButton buildButton) {
        SlidingPanel.Open = false;

        if (buildButton.NodeType != NodeType.BuildLocation && NodeBuilt != null)
            NodeBuilt();
    }

    //Used internally for testing
    public void RunBuildButtonBehavior(int index) {
        // The index follows the order the buttons were created in OnEnable, one for each
        // BuildsInto entry.
        Transform buttonTrans = _buildButtonsParent.GetChild(index);
        if (buttonTrans != null)
            buttonTrans.GetComponent<BuildButton>().OnClicked();
    }
}
