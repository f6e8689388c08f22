using UnityEngine;

/// <summary>
/// Add procedurally generated abilities to a town.
/// </summary>
public class TownImprovement : MonoBehaviour
{
    #region Public Member Variables

    // The culture this ability will provide.
    public TownCulture Culture;

    // The price of this ability.
    public int Price = 1000;

    // The generation this ability requires.
    public int RequiredGeneration = 1;

    // The PathNodeTypes this ability can bulid into.
    public NodeType[] BuildsInto;

    #endregion

    #region Protected Member Variables

    // A reference to the node attached to this improvement.
    private Node _node;

    // A reference to this improvement's fader.
    private Fader _fader;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets and sets the node's lifespan if applicable.
    /// </summary>
    public LifespanTracker Life { get; private set; }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        _node = GetComponent<Node>();
        // Neighboring towns are refreshed once this node initializes, so a new building reshapes
        // their type.
        _node.Initialized += OnNodeInitialized;

        Life = GetComponent<LifespanTracker>();

        if (Life != null)
        {
            Life.RemainingLifeChanged += OnRemainingLifeChanged;
            Life.LifespanReached += OnLifespanReached;
        }

        _fader = GetComponent<Fader>();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Called when remiaining life changes.
    /// </summary>
    /// <param name="remainingLife"></param>
    private void OnRemainingLifeChanged(int remainingLife)
    {
        // Below 20 remaining life the building pulses red; it stops once life rises again.
        if (remainingLife < 20)
        {
            if (_fader && !_fader.isColorFading())
            {
                _fader.BounceColor(1f, Color.white, new Color(1f, 0f, 0f, .5f));
            }      
        }
        else if (_fader && _fader.isColorFading())
        {
            _fader.StopColorLerp();
        }
    }

    /// <summary>
    /// Called when lifespan is reached.
    /// </summary>
    /// <param name="life">Life.</param>
    private void OnLifespanReached(LifespanTracker life)
    {
        // An expired improvement is replaced with an empty build location at its coordinates.
        _node.HostWorldArea.PlaceNode(NodeType.BuildLocation, _node.WorldAreaCoords);
    }

    /// <summary>
    /// Raises the node initialized event.
    /// </summary>
    /// <param name="node">Node.</param>
    private void OnNodeInitialized(Node node)
    {
        // Refresh any neighboring towns so they get updated types.
        System.Collections.Generic.List<Node> neighbors = _node.HostWorldArea.GetNeighbors(_node);

        for (int i = 0; i < neighbors.Count; i++)
        {
            Town town = neighbors[i] as Town;

            if (town != null)
            {
                town.RefreshTownType();
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the node type.
    /// </summary>
    /// <returns>The node type.</returns>
    public NodeType GetNodeType()
    {
        return _node.type;
    }

    #endregion
}
