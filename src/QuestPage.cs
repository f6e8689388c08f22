/*
 * Places quest views into a grid of up to three rows of three on one page. Awake caches the first
 * child transforms as rows. AddQuest then fills the rows in order and returns null once every row
 * holds three children.
 */
using UnityEngine;

public class QuestPage : MonoBehaviour
{
    private const int NUM_ROWS = 3;
    private const int NUM_COLUMNS = 3;

    public GameObject QuestViewPrefab;

    private Transform[] _rows;

    private void Awake()
    {
        _rows = new Transform[NUM_ROWS];
        for (int i = 0; i < transform.childCount && i < _rows.Length; i++)
        {
            _rows[i] = transform.GetChild(i);
        }
    }

    public QuestView AddQuest(Quest quest)
    {
        QuestView questView = null;
        Transform row = null;
        for (int i = 0; i < NUM_ROWS; i++)
        {
            // A row has a free slot while it holds fewer than three children; for example, rows
            // holding 3, 3 and 1 views pick the third row.
            if (_rows[i].childCount < NUM_COLUMNS)
            {
                row = _rows[i];
                break;
            }
        }
        if (row != null)
        {
            questView = Instantiate(QuestViewPrefab).GetComponent<QuestView>();
            questView.Quest = quest;
            questView.transform.SetParent(row, false);
        }
        return questView;
    }
}
