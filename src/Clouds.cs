using UnityEngine;

public class Clouds : MonoBehaviour {

    private WorldArea _worldArea;
    /// <summary>
    /// The map is indexed [x, z], with one Cloud per cell of the world area.
    /// </summary>
    private Cloud[,] _map;
    private GameObject _cloudGameObject;

    private void Awake() {
        _worldArea = transform.parent.GetComponent<WorldArea>();
        _map = new Cloud[_worldArea.WorldWidth, _worldArea.WorldHeight];
        // The Nodes/Cloud prefab must carry a Cloud component.
        _cloudGameObject = Resources.Load<GameObject>("Nodes/Cloud");

        for (int z = 0; z < _worldArea.WorldHeight; z++) {
            for (int x = 0; x < _worldArea.WorldWidth; x++) {
                GameObject go = Instantiate(_cloudGameObject);
                Cloud cloud = go.GetComponent<Cloud>();
                go.transform.position = _worldArea.CoordsToPosition(x, z);
                go.transform.SetParent(transform);
                _map[x, z] = cloud;
            }
        }
    }

    public void SetOpen(Coords coords, bool open) {
        // Coordinates outside the world are ignored.
        if (_worldArea.InRange(coords)) {

            // Coords.y serves as the z index of the map.
            Cloud cloud = _map[coords.x, coords.y];

            // if the cloud is not at the correct open state change it to the corrcet value
            if (cloud.Open != open) {
                // set everything to closed or open
                cloud.SetSide(Direction.None, !open);

                // check the sides to see if there is a cloud next to it, if there is not set the side open or close depending on open
                Direction[] directions = DirectionHelper.SideDirections;
                for (int d = 0; d < directions.Length; d++) {
                    Coords test = coords + directions[d];
                    Cloud testCloud = null;
                    if (_worldArea.InRange(test))
                        testCloud = _map[test.x, test.y];

                    // At the map edge or beside a closed cell, this side follows the new open
                    // state.
                    if (testCloud == null || !testCloud.Open)
                        cloud.SetSide(directions[d], open);
                    else {
                        // Between this cell and an open neighbour, this cell's side stays off. The
                        // neighbour's facing side becomes the opposite of open.
                        cloud.SetSide(directions[d], false);
                        testCloud.SetSide(DirectionHelper.Flip(directions[d]), !open);
                    }
                }
            }
        }
    }

    public bool IsOpen(Vector3 position) {
        return IsOpen(_worldArea.PositionToCoords(position));
    }

    public bool IsOpen(Coords coords) {
        // Cells outside the world always count as closed.
        var result = false;
        if (_worldArea.InRange(coords))
            result = _map[coords.x, coords.y].Open;

        return result;
    }
}
