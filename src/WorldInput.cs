using UnityEngine;

/// <summary>
/// Turns a click on a node of the player's area into GameManager.OnNodeClicked. GameManager
/// enables it only while the player may move.
/// </summary>
public class WorldInput : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            WorldArea area = GameManager.Instance.PlayerHostWorldArea;
            GameManager.Instance.OnNodeClicked(area.GetNodeAt(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
        }
    }
}
