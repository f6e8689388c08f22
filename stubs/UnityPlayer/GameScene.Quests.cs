// Part of the start: the quest book under the HUD canvas, as the game scene holds it, with its page and entry prefabs.
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildQuestsWindow()
        {
            GameObject window = Inactive(Ui("QuestsWindow", _hudCanvas.transform, typeof(SlidingPanel), typeof(QuestsWindow)));
            window.GetComponent<SlidingPanel>().SlideDirection = SlideDirection.Down;
            QuestsWindow questsWindow = window.GetComponent<QuestsWindow>();
            questsWindow.QuestPagePrefab = Prefab(BuildQuestPage);

            GameObject content = Ui("Content", window.transform);
            GameObject titlePanel = Ui("TitlePanel", Ui("TopRow", content.transform).transform);
            Label("Text", titlePanel.transform);
            Ui("QuestPages", content.transform);

            GameObject middleRow = Ui("MiddleRow", window.transform);
            Button("LeftArrow", middleRow.transform, questsWindow.OnLeftArrowClicked);
            Button("RightArrow", middleRow.transform, questsWindow.OnRightArrowClicked);

            Label("Text", Ui("QuestInfoFooter", window.transform).transform, ScriptLocalization.Get("Select a quest."));
        }

        // Three rows of up to three entries each.
        static GameObject BuildQuestPage()
        {
            GameObject page = Ui("QuestPage", null, typeof(QuestPage));
            for (int i = 0; i < 3; i++)
            {
                Ui("Row" + (i + 1), page.transform);
            }
            page.GetComponent<QuestPage>().QuestViewPrefab = Prefab(BuildQuestView);
            return page;
        }

        static GameObject BuildQuestView()
        {
            GameObject view = Ui("QuestView", null, typeof(QuestView));
            // Here the click is a runtime listener where the scene would hold a persistent
            // inspector one; in Unity, RemoveAllListeners drops runtime listeners like this but
            // keeps persistent ones.
            view.AddComponent<Button>().onClick.AddListener(view.GetComponent<QuestView>().OnClicked);
            GameObject icon = Ui("Icon", view.transform, typeof(Image));
            Ui("QuestionMark", icon.transform, typeof(Image));
            Label("UndiscoveredTitle", Label("Title", view.transform).transform, "???");
            Label("Text", Ui("RewardPanel", view.transform).transform);
            Ui("CircleHighlight", view.transform, typeof(Image));
            Ui("Checkmark", view.transform, typeof(Image));
            Ui("Pip", view.transform, typeof(Image));
            return view;
        }
    }
}
