// Part of the start: the tutorial world's hand-placed parts, as the game scene holds them: the tutorial town, the ruin,
// the path the opening sequence leads along, two trolls, the player's start position and the skip button.
using UnityEngine;
using UnityEngine.UI;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildTutorial()
        {
            Transform world = _tutorialWorld.transform;
            Transform area = world.Find("Tutorial");

            // The player starts in the town, fetches the idol from the ruin south of it, brings it
            // back and leaves by the border path on the east side.
            Node town = TutorialTown(area, 8, 5);
            Node north = HandPlaced<Node>(area, NodeType.Blank, "blank", 8, 4);
            Node south = HandPlaced<Node>(area, NodeType.Blank, "blank", 8, 3);
            Node ruin = HandPlaced<Ruin>(area, NodeType.Ruin, "ruin", 8, 2);
            Node east = HandPlaced<Node>(area, NodeType.Blank, "blank", 9, 5);
            Node farEast = HandPlaced<Node>(area, NodeType.Blank, "blank", 10, 5);
            Node borderPath = HandPlaced<BorderPath>(area, NodeType.BorderPath, "border_path", 11, 5);
            Obj("Player Start Position", world).transform.position = town.transform.position;

            Troll(area, 5, 3);
            Troll(area, 4, 7);

            TutorialStartSequence sequence = area.gameObject.AddComponent<TutorialStartSequence>();
            area.gameObject.AddComponent<TutorialQuestDiscovery>();
            sequence.Path = new Node[] { north, south, ruin, south, north, town, east, farEast, borderPath };
            sequence.PathMessageKeys = new string[]
            {
                "Tutorial/Go To Ruin", "Tutorial/Go To Ruin", "Tutorial/Go To Ruin",
                "Tutorial/Take Idol Home", "Tutorial/Take Idol Home", "Tutorial/Take Idol Home",
                "Tutorial/Leave", "Tutorial/Leave", "Tutorial/Leave"
            };
            sequence._targetArrowPrefab = CalloutPrefab("TargetArrow");
            sequence._targetArrowPrefab.GetComponent<Image>().sprite = Art("TargetArrow");
            sequence._targetArrowPrefab.StartSizeZero = false;

            Button skip = TextButton("SkipTutorialButton", _hudCanvas.transform, "Skip Tutorial", _tutorialWorld.GetComponent<TutorialWorld>().OnSkipClicked);
            _tutorialWorld.GetComponent<TutorialWorld>().SkipTutorialButton = skip.gameObject;
        }

        // A node put in the scene by hand, under its area at the cell (x, y).
        static T HandPlaced<T>(Transform area, NodeType type, string sprite, int x, int y) where T : Node
        {
            GameObject go = Obj(type.ToString(), area, typeof(SpriteRenderer), typeof(T));
            go.GetComponent<SpriteRenderer>().sprite = Art(sprite);
            go.transform.position = area.position + new Vector3(x, y, 0f);
            T node = go.GetComponent<T>();
            node.type = type;
            node.NameKey = "Nodes/" + type;
            node.DescriptionKey = "Nodes/" + type + " Description";
            return node;
        }

        // The town's parts, with the tutorial's own town class.
        static Node TutorialTown(Transform area, int x, int y)
        {
            TutorialTown town = HandPlaced<TutorialTown>(area, NodeType.Town, "town", x, y);
            town.gameObject.AddComponent<LootProducer>();
            town.gameObject.AddComponent<Fader>();
            town.gameObject.AddComponent<Scaler>();
            town.Enterable = true;
            town.MateCountCalloutPrefab = Resources.Load<GameObject>("Nodes/Mate Count Callout");
            return town;
        }

        static void Troll(Transform area, int x, int y)
        {
            GameObject troll = Object.Instantiate(Resources.Load<GameObject>("Characters/Fodder/Troll"));
            troll.name = "Troll";
            troll.transform.SetParent(area, false);
            troll.transform.position = area.position + new Vector3(x, y, 0f);
        }
    }
}
