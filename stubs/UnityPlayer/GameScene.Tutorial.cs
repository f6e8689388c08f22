// Part of the start: the tutorial world's hand-placed parts, as the game scene holds them: the tutorial town, the ruin,
// the path the opening sequence leads along, two trolls, the player's start position and the skip button.
using I2.Loc;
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
            Node north = HandPlaced("Blank", area, 8, 4);
            Node south = HandPlaced("Blank", area, 8, 3);
            Node ruin = HandPlaced("Ruin", area, 8, 2);
            Node east = HandPlaced("Blank", area, 9, 5);
            Node farEast = HandPlaced("Blank", area, 10, 5);
            Node borderPath = HandPlaced("BorderPath", area, 11, 5);
            Obj("Player Start Position", world).transform.position = town.transform.position;

            Troll(area, 5, 3);
            Troll(area, 4, 7);

            TutorialStartSequence sequence = Add<TutorialStartSequence>(area.gameObject);
            Add<TutorialQuestDiscovery>(area.gameObject);
            sequence.Path = new Node[] { north, south, ruin, south, north, town, east, farEast, borderPath };
            sequence.PathMessageKeys = new string[]
            {
                "Tutorial/Go To Ruin", "Tutorial/Go To Ruin", "Tutorial/Go To Ruin",
                "Tutorial/Take Idol Home", "Tutorial/Take Idol Home", "Tutorial/Take Idol Home",
                "Tutorial/Leave", "Tutorial/Leave", "Tutorial/Leave"
            };
            sequence._targetArrowPrefab = Prefab(() =>
            {
                GameObject arrow = Ui("TargetArrow", null, typeof(Image), typeof(Scaler), typeof(Callout));
                arrow.GetComponent<Image>().sprite = Art("TargetArrow");
                arrow.GetComponent<Callout>().StartSizeZero = false;
                Ui("Text", arrow.transform, typeof(Text), typeof(Shadow));
                return arrow;
            }).GetComponent<Callout>();

            Button skip = Button("SkipTutorialButton", _hudCanvas.transform, _tutorialWorld.GetComponent<TutorialWorld>().OnSkipClicked);
            Label("Text", skip.transform, ScriptLocalization.Get("Skip Tutorial"));
            _tutorialWorld.GetComponent<TutorialWorld>().SkipTutorialButton = skip.gameObject;
        }

        // A node prefab put in the scene by hand, under its area at the cell (x, y).
        static Node HandPlaced(string prefab, Transform area, int x, int y)
        {
            GameObject node = Object.Instantiate(Resources.Load<GameObject>("Nodes/" + prefab));
            node.name = prefab;
            node.transform.SetParent(area, false);
            node.transform.position = area.position + new Vector3(x, y, 0f);
            return node.GetComponent<Node>();
        }

        // The town prefab's parts, with the tutorial's own town class.
        static Node TutorialTown(Transform area, int x, int y)
        {
            GameObject go = Obj("Base", area, typeof(SpriteRenderer), typeof(TutorialTown), typeof(LootProducer), typeof(Fader), typeof(Scaler));
            go.GetComponent<SpriteRenderer>().sprite = Art("town");
            go.transform.position = area.position + new Vector3(x, y, 0f);
            TutorialTown town = go.GetComponent<TutorialTown>();
            town.type = NodeType.Town;
            town.NameKey = "Nodes/Town";
            town.DescriptionKey = "Nodes/Town Description";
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
