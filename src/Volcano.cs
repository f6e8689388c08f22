using UnityEngine;
using System.IO;

public class Volcano : ClearableNode
{
    #region Private Member Variables

    // The year this volcano will erupt.
    private int _eruptionYear;

    #endregion

    private ParticleSystemRenderer _smokeRenderer;

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _smokeRenderer = GetComponentInChildren<ParticleSystemRenderer>();

        // Awake adds the base interval to an eruption year of zero.
        GameManager.Instance.YearChanged += OnYearChanged;

        // Volcanoes start active.
        GoActive();
    }

    /// <summary>
    /// Unsubscribe from the global year event so a destroyed volcano is not called back.
    /// </summary>
    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;

        base.OnDestroy();
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        // Smoke draws one layer above the volcano sprite.
        _smokeRenderer.sortingOrder = Renderer.sortingOrder + 1;
    }

    #endregion

    #region IActionable Overrides

    /// <summary>
    /// Handles this node's action.
    /// </summary>
    public override void DoAction()
    {
        // At turn start the eruption event plays; at other times only a player standing here makes
        // it dormant.
        if (GameManager.Instance.State == GameManager.GameState.TurnStarting)
        {
            GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
            GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Eruption, gameObject);
        }
        else
        {
            if (Characters.Contains(_player))
            {
                GoDormant();
                ReportActionComplete();
            }
        }
    }

    /// <summary>
    /// Called when a special event tied to this node wraps up.
    /// </summary>
    private void OnDiscoveryComplete(IActionable obj)
    {
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
        ReportActionComplete();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Called when a year passes.
    /// </summary>
    /// <param name="currentYear">Current year.</param>
    private void OnYearChanged(int currentYear)
    {
        // Erupt.
        if (currentYear >= _eruptionYear)
        {
            if (!Cleared)
            {
                // Go dormant.
                GoDormant();


                // Create visible water nodes around this volcano.
                Coords center = WorldAreaCoords;
                Direction[] directions = DirectionHelper.SideDirections;


                for (int i = 0; i < directions.Length; i++)
                {
                    Coords coords = center + directions[i];

                    // Water fills only empty cells and build locations on the four sides.
                    if (HostWorldArea.GetNodeAt(coords) == null || HostWorldArea.GetNodeAt(coords).type == NodeType.BuildLocation)
                    {
                        Node node = NodeFactory.CreateNode(NodeType.Water);

                        if (node != null)
                        {
                            HostWorldArea.PlaceNode(node, coords);
                        }
                    }
                }


                // Create visible volcano base around this volcano.
                int radius = 1;
                float sqrRadius = radius * radius;
                Coords coord = WorldAreaCoords;

                for (int y = (coord.y - radius); y <= (coord.y + radius); y++)
                {
                    for (int x = (coord.x - radius); x <= (coord.x + radius); x++)
                    {
                        Coords current = new Coords(x, y);

                        // With radius 1 this opens the center and its four side neighbors, not the
                        // diagonals.
                        if (current.SqrDistance(coord) <= sqrRadius)
                        {
                            HostWorldArea.Open(current);
                        }
                    }
                }


                // The eruption event is queued only when the player is in the same area.
                if (GameManager.Instance.Player.HostWorldArea == HostWorldArea)
                {      
                    GameManager.Instance.AddAction(this);
                }
            }
            // Dormancy is over, go active.
            else if (Cleared)
            {
                // Once the dormant period ends the volcano becomes active and schedules its next
                // eruption.
                GoActive();
            }
        }
    }

    /// <summary>
    /// Makes the volcano dormant for a random amount of time.
    /// </summary>
    private void GoDormant()
    {
        Cleared = true;

        // Regrow.
        _eruptionYear += Random.Range(20, 31);

        // Play effect.
        _smokeRenderer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes the volcano active for a random amount of time.
    /// </summary>
    private void GoActive()
    {        
        // Play effect.
        _smokeRenderer.gameObject.SetActive(false);

        // Toggle objects.
        Cleared = false;          

        // Set eruption time.
        _eruptionYear += Random.Range(50, 190);
    }

    #endregion

    #region Saving and Loading
    
    /// <summary>
    /// Saves this node's objects.
    /// </summary>
    /// <param name="writer">The node writer.</param>
    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        // Remember erruption time for later loading.
        writer.Write((short)_eruptionYear); 
    }
    
    /// <summary>
    /// Loads this node's objects.
    /// </summary>
    /// <param name="reader">The node reader.</param>
    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        _eruptionYear = reader.ReadInt16();

        // Sorting order is restored after loading, as when initializing.
        _smokeRenderer.sortingOrder = Renderer.sortingOrder + 1;
    }

    #endregion
}
