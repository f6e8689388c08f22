// Part of the start: the game scene's "HUDCanvas" and "WorldCanvas" with the panels and windows in them, as the scene
// file would hold them (only the objects, children and fields the scripts find or read; art is blank placeholders).
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildHud()
        {
            // This expects an object named "GUI Camera" to exist already.
            _hudCanvas = Canvas("HUDCanvas", GameObject.Find("GUI Camera").GetComponent<Camera>());
            Transform hud = _hudCanvas.transform;

            Ui("CalloutHost", hud, typeof(CalloutHost));
            SlidingPanel sidebar = BuildSidebar(hud);
            Place(Button("OpenSidebarButton", hud, sidebar.ToggleOpen, typeof(SlidingPanel)).gameObject, -8.5f, 0f);
            BuildFamePanel(hud);

            GameObject actionBar = Ui("ActionBar", hud, typeof(Image), typeof(SlidingPanel));
            Place(actionBar, 0f, -4.3f).SlideDirection = SlideDirection.Down;
            // _gameManager must already hold a GameManager before BuildHud runs.
            TextButton("EnterButton", actionBar.transform, "Enter", _gameManager.GetComponent<GameManager>().OnEnterButtonClicked);

            BuildBuildBar(hud);
            BuildBlueprintsWindow(hud);
            BuildPauseMenu(hud);
            MessageBox(hud);

            GameObject tooltip = Ui("TooltipWindow", hud, typeof(Image), typeof(TooltipWindow));
            Label("Text", tooltip.transform);

            GameObject toaster = Ui("Toaster", hud, typeof(Image), typeof(SlidingPanel), typeof(Toaster));
            Place(toaster, 6f, 4f).SlideDirection = SlideDirection.Up;
            Label("Title_Text", toaster.transform);
            Label("Description_Text", toaster.transform);
            Label("Icon_Text", Ui("Icon", toaster.transform, typeof(Image)).transform);
            Ui("CheckMark", toaster.transform, typeof(Image), typeof(Scaler));

            Ui("ScreenFader", hud, typeof(Image), typeof(ScreenFader));

            _worldCanvas = Canvas("WorldCanvas", Camera.main);
            Ui("CalloutHost", _worldCanvas.transform, typeof(CalloutHost));

            // The tile marker is a world object that the Sidebar moves onto the inspected node.
            Obj("InspectionEffect", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Art("InspectionEffect");
        }

        static GameObject Canvas(string name, Camera camera)
        {
            GameObject canvas = Ui(name, null, typeof(Canvas), typeof(CanvasScaler));
            canvas.GetComponent<Canvas>().worldCamera = camera;
            canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
            return canvas;
        }

        static SlidingPanel BuildSidebar(Transform hud)
        {
            GameObject sidebar = Ui("Sidebar", hud, typeof(Image), typeof(SlidingPanel), typeof(Sidebar));
            Place(sidebar, -7f, 0f).SlideDirection = SlideDirection.Left;
            // The enemy tab is a prefab built with no parent, unlike PlayerTab, which is placed
            // under the Tabs Panel.
            sidebar.GetComponent<Sidebar>().EnemyInspectionTabPrefab = Prefab(() => CharacterTab("EnemyTab", null));

            Transform info = Ui("Info Panel", sidebar.transform, typeof(Image)).transform;
            Transform view = Ui("Character View", info, typeof(CharacterView)).transform;
            Ui("CharacterPreview", Ui("CharacterImage", view, typeof(Image), typeof(Scaler)).transform, typeof(CharacterPreview));
            Binding(Label("Name", view), "Name");
            foreach (string stat in new[] { "Money", "Strength", "Damage" })
                Binding(Label("Value", Ui("HeroStat_" + stat, view, typeof(Image)).transform), stat);
            Transform life = Ui("HeroStat_Life", view, typeof(Image)).transform;
            Ui("Value", life, typeof(Text), typeof(LifeView)).GetComponent<LifeView>().PropertyName = "Life";
            Ui("Bar", life, typeof(Slider), typeof(LifeSliderView)).GetComponent<LifeSliderView>().PropertyName = "Life";
            Ui("HeroStat_Item1", view, typeof(Image));
            Ui("HeroStat_Item2", view, typeof(Image));
            Label("Traits Label", view, ScriptLocalization.Get("Traits"));
            Ui("HeroStat_Trait1", view, typeof(Image));
            Ui("HeroStat_Trait2", view, typeof(Image));

            Transform node = Ui("Node View", info, typeof(NodeView)).transform;
            Ui("Image", Ui("NodePreview", node, typeof(Image), typeof(Scaler)).transform, typeof(Image));
            Label("Text", Ui("Name Banner", node, typeof(Image)).transform);
            Label("Text", Ui("Description", node).transform);
            Ui("Life", node, typeof(Text), typeof(LifeView));
            Ui("LifeSlider", node, typeof(Slider), typeof(LifeSliderView));

            Transform tabs = Ui("Tabs Panel", sidebar.transform).transform;
            CharacterTab("PlayerTab", tabs);
            GameObject nodeTab = Ui("NodeTab", tabs, typeof(Image), typeof(Button), typeof(NodeInspectionTab));
            nodeTab.GetComponent<Button>().onClick.AddListener(nodeTab.GetComponent<NodeInspectionTab>().OnTabClicked);
            Ui("Icon", nodeTab.transform, typeof(Image));
            return sidebar.GetComponent<SlidingPanel>();
        }

        static GameObject CharacterTab(string name, Transform parent)
        {
            GameObject tab = Ui(name, parent, typeof(Image), typeof(Button), typeof(CharacterInspectionTab));
            tab.GetComponent<Button>().onClick.AddListener(tab.GetComponent<CharacterInspectionTab>().OnTabClicked);
            Ui("CharacterPreview", tab.transform, typeof(CharacterPreview));
            return tab;
        }

        static void BuildFamePanel(Transform hud)
        {
            GameObject panel = Ui("FamePanel", hud, typeof(Image), typeof(SlidingPanel), typeof(FamePanel));
            Place(panel, 0f, 4.3f).SlideDirection = SlideDirection.Up;
            Binding(Label("Fame", panel.transform), "Fame");
            Label("Text", Ui("TopFamePanel", panel.transform, typeof(Image)).transform);
            Inactive(Ui("QuestPip", panel.transform, typeof(Image)));
        }

        static void BuildBuildBar(Transform hud)
        {
            GameObject bar = Ui("BuildBar", hud, typeof(Image), typeof(SlidingPanel), typeof(BuildBar));
            Place(bar, 0f, -3.8f).SlideDirection = SlideDirection.Down;
            Label("Title", bar.transform);
            Ui("BuildButtons", bar.transform);
            bar.GetComponent<BuildBar>().BuildButtonPrefab = Prefab(() =>
            {
                GameObject go = Ui("BuildButton", null, typeof(Image), typeof(Button), typeof(BuildButton), typeof(Tooltip));
                BuildButton button = go.GetComponent<BuildButton>();
                go.GetComponent<Button>().onClick.AddListener(button.OnClicked);
                button.ConstructionSprite = Art("Construction");
                Ui("NodeIcon", go.transform, typeof(Image));
                Badge("LockImage", go.transform, "Lock");
                Badge("PriceImage", go.transform, "Gold");
                return go;
            });
        }

        static void Badge(string name, Transform parent, string art)
        {
            GameObject badge = Ui(name, parent, typeof(Image), typeof(Scaler));
            badge.GetComponent<Image>().sprite = Art(art);
            Label("Text", badge.transform);
        }

        static void BuildBlueprintsWindow(Transform hud)
        {
            GameObject window = Ui("BlueprintsWindow", hud, typeof(Image), typeof(SlidingPanel), typeof(TechTreeWindow));
            Place(window, 0f, 0.5f);
            TechTreeWindow techTree = window.GetComponent<TechTreeWindow>();
            techTree._leftTab = TextButton("LeftTab", window.transform, "Town Improvements", techTree.OnLeftTabClicked).gameObject;
            techTree._rightTab = TextButton("RightTab", window.transform, "Town Blueprints", techTree.OnRightTabClicked).gameObject;
            Button("CloseButton", window.transform, techTree.CloseWindow);
            Label("TownBlueprintsTitleText", window.transform);

            techTree._leftPageContent = Ui("LeftPage", window.transform);
            Transform left = techTree._leftPageContent.transform;
            Transform techButtons = Ui("Buttons", left).transform;
            // One button per town improvement that can be built, in the order they unlock.
            TownImprovement[] improvements = Resources.LoadAll<TownImprovement>("Nodes").Where(i => i.GetComponent<Node>().type != NodeType.BuildLocation).OrderBy(i => i.RequiredGeneration).ToArray();
            for (int i = 0; i < improvements.Length; i++)
            {
                GameObject go = Ui(improvements[i].name, techButtons, typeof(Image), typeof(Button), typeof(TechTreeButton));
                TechTreeButton button = go.GetComponent<TechTreeButton>();
                button.NodePrefab = improvements[i].gameObject;
                button.LockedSprite = Art("Locked");
                // Only the first improvement after sorting, the one with the lowest
                // RequiredGeneration, is marked as the default button. If the Nodes folder yields
                // no improvements, no button is the default.
                button._isDefaultButton = i == 0;
                go.GetComponent<Button>().onClick.AddListener(button.OnSelect);
                Ui("Portrait", go.transform, typeof(Image));
            }
            Ui("BlueprintsPreviewImage", left, typeof(Image));
            Label("BlueprintsNameText", left);
            Label("BlueprintsDescriptionText", left);
            Label("BlueprintsLifespanText", left);

            techTree._rightPageContent = Ui("RightPage", window.transform);
            Transform right = techTree._rightPageContent.transform;
            Transform townButtons = Ui("Buttons", right).transform;
            Ui("ComboPortrait", right, typeof(Image));
            Label("ComboTitleText", right);
            GameObject townInfo = Ui("TownInfoView", Ui("CraftingInfoFooter", right).transform, typeof(TownInfoView));
            Label("Tribute", townInfo.transform);
            Label("Traits", townInfo.transform);
            Label("SpecialCraftingConditionText", right);
            Transform set = Ui("BuildingSet", right).transform;
            Image[] setImages = new Image[4];
            for (int i = 0; i < setImages.Length; i++)
                setImages[i] = Ui("Building", Ui("Frame" + i, set, typeof(Image)).transform, typeof(Image)).GetComponent<Image>();
            TownType[] townTypes = Resources.LoadAll<TownType>("Nodes/Town Types");
            for (int i = 0; i < townTypes.Length; i++)
            {
                GameObject go = Ui(townTypes[i].name, townButtons, typeof(Image), typeof(Button), typeof(TownBlueprintButton));
                TownBlueprintButton button = go.GetComponent<TownBlueprintButton>();
                button._townType = townTypes[i];
                // Every town blueprint button shares this one four-image array, so they all draw
                // into the same BuildingSet frames.
                button._buildingSetGroup = setImages;
                button._isDefaultButton = i == 0;
                go.GetComponent<Button>().onClick.AddListener(button.OnSelect);
                Ui("Portrait", go.transform, typeof(Image));
            }
        }

        static void BuildPauseMenu(Transform hud)
        {
            GameObject menu = Ui("PauseMenu", hud, typeof(Image), typeof(PauseMenu), typeof(Fader));
            PauseMenu pauseMenu = menu.GetComponent<PauseMenu>();
            Transform background = Ui("PauseMenuBackground", menu.transform, typeof(Image), typeof(Scaler)).transform;
            Label("Title", background, ScriptLocalization.Get("Paused"));
            TextButton("ExitButton", background, "Exit", pauseMenu.OnExitClicked);
            TextButton("ResumeButton", background, "Resume", pauseMenu.OnResumeClicked);
        }

        // Where a sliding panel sits on screen (GUI camera units); it slides away from there and back.
        static SlidingPanel Place(GameObject panel, float x, float y)
        {
            // This sets the world position. Spot in the events part sets localPosition instead.
            panel.transform.position = new Vector3(x, y, 0f);
            return panel.GetComponent<SlidingPanel>();
        }

        static void Binding(Text text, string propertyName)
        {
            text.gameObject.AddComponent<TextBinding>().PropertyName = propertyName;
        }
    }
}
