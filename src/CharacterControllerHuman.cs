using System;
using UnityEngine;

/// <summary>
/// The player's controller: the moves the player may choose this turn, and the choice made.
/// GameManager enables it only while the player may move.
/// </summary>
public class CharacterControllerHuman : CharacterController
{
    private static readonly KeyCode[] _directionKeys = { KeyCode.None, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow };

    // Indexed by Direction: the player's own node, then the four sides.
    private bool[] _possibleMoves = new bool[5];
    private ActionGrid _actionGrid;

    public event Action<Node> TargetNodeChanged;

    protected override void Awake()
    {
        base.Awake();
        _actionGrid = gameObject.GetComponentInChildren<ActionGrid>(true);
    }

    private void OnEnable()
    {
        if (_character.HostNode != null)
        {
            RefreshPossibleMoves();
        }
    }

    private void Update()
    {
        for (int i = 0; i < DirectionHelper.SideDirections.Length; i++)
        {
            Direction direction = DirectionHelper.SideDirections[i];

            if (Input.GetKeyDown(_directionKeys[(int)direction]) && CanMoveInDirection(direction))
            {
                GameManager.Instance.OnNodeClicked(_character.HostWorldArea.GetNodeAt(_character.WorldAreaCoords + direction));
                break;
            }
        }
    }

    public bool CanMoveToCoords(Coords coords)
    {
        Direction direction;
        return Coords.CoordsToDirection(coords - _character.WorldAreaCoords, out direction) && CanMoveInDirection(direction);
    }

    // Raised for the player's own choice only, not when the game moves the player.
    public void SetTargetCoords(Coords coords)
    {
        TargetNode = _character.HostWorldArea.GetNodeAt(coords);

        if (TargetNodeChanged != null)
        {
            TargetNodeChanged(TargetNode);
        }
    }

    // Direction.None is the player's own node, that is, waiting a turn.
    public bool CanMoveInDirection(Direction direction)
    {
        return _possibleMoves[(int)direction];
    }

    public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        _possibleMoves[(int)Direction.None] = !mustMove && _character.HostNode != null;

        for (int i = 0; i < DirectionHelper.SideDirections.Length; i++)
        {
            Direction direction = DirectionHelper.SideDirections[i];
            _possibleMoves[(int)direction] = GetMove(direction, includeBorderPaths) != null;
        }

        _actionGrid.Refresh();
    }
}
