// Part of the start: builds the game scene's EventView, as the scene file would hold it: the letterbox the player is
// brought into, and the combat, shop and town-visit sequences with the buttons that drive them.
using Assets._Project.Scripts;
using UnityEngine;
using UnityEngine.UI;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildEventView()
        {
            GameObject view = Ui("EventView", _hudCanvas.transform, typeof(EventView));

            GameObject letterbox = Inactive(Ui("Letterbox", view.transform, typeof(Image)));
            Spot(Ui("PlayerStart", letterbox.transform), -8f, -2f);
            Spot(Ui("PlayerWait", letterbox.transform), -4f, -2f);
            Spot(Ui("EnemyWait", letterbox.transform), 4f, -2f);

            BuildCombatEvent(view.transform);
            BuildShopEvent(view.transform);
            BuildTownEvent(view.transform);
        }

        static void BuildCombatEvent(Transform view)
        {
            GameObject go = Inactive(Ui("Combat", view, typeof(CombatEvent)));
            CombatEvent combat = go.GetComponent<CombatEvent>();
            combat.Type = EventType.Combat;

            foreach (string side in new[] { "Player", "Enemy" })
            {
                Transform stats = Ui(side, go.transform).transform;
                foreach (string property in new[] { "Name", "Strength", "Damage", "Armor" })
                    Binding(Label(property, stats), property);
            }

            TextButton("Fight", go.transform, "Fight", combat.OnFightClicked);
            TextButton("Run", go.transform, "Run", combat.OnRunClicked);
        }

        static void BuildShopEvent(Transform view)
        {
            GameObject go = Inactive(Ui("Shop", view, typeof(ShopEvent)));
            ShopEvent shop = go.GetComponent<ShopEvent>();
            shop.Type = EventType.Shop;

            Transform bottomRow = Ui("BottomRow", Ui("HUD", go.transform).transform).transform;
            Binding(Label("Money", Ui("Left", bottomRow).transform), "Money");
            Transform right = Ui("Right", bottomRow).transform;
            Ui("Selected Item Icon", right, typeof(Image));
            Label("Selected Item Name", right);
            Label("Selected Item Description", right);

            Label("ShopTitleText", go.transform);

            for (int i = 0; i < 3; i++)
            {
                // Copying i gives each button's lambda its own value; if it captured the loop
                // variable itself, every slot would call OnItemClicked(3), the value i holds once
                // the loop ends.
                int index = i;
                GameObject slot = Button("Item" + (i + 1), go.transform, () => shop.OnItemClicked(index), typeof(ShopLootView)).gameObject;
                // Slots sit at x = -2, 1 and 4 for i = 0, 1 and 2, each 1.5 by 1.5.
                Spot(slot, -2f + 3f * i, 0f, 1.5f, 1.5f);
                Label("Amount", Ui("Icon", slot.transform, typeof(Image)).transform);
                Label("Amount", Ui("PriceIcon", slot.transform, typeof(Image)).transform);
                Ui("Highlight", slot.transform, typeof(Image));
                Label("Action", Ui("SelectorArrow", slot.transform).transform);
            }

            TextButton("Exit", go.transform, "Leave", shop.OnExitSignClicked);
        }

        static void BuildTownEvent(Transform view)
        {
            GameObject go = Inactive(Ui("Town", view, typeof(TownEvent)));
            TownEvent town = go.GetComponent<TownEvent>();
            town.Type = EventType.Town;

            Label("TownTitleText", go.transform);

            for (int i = 0; i < 3; i++)
            {
                int index = i;
                GameObject slot = Button("Mate" + (i + 1), go.transform, () => town.OnMateClicked(index), typeof(MateInfoView)).gameObject;
                Spot(slot, -2f + 3f * i, 0f, 2f, 3f);
                Label("Title", slot.transform);
                Label("MatingBonusAmountText", Ui("BonusIcon", Ui("BonusBack", slot.transform, typeof(Image)).transform, typeof(Image)).transform);
                Ui("Preview", slot.transform, typeof(CharacterPreview));
                foreach (string property in new[] { "Strength", "Damage" })
                    Binding(Label(property, slot.transform), property);
                foreach (string trait in new[] { "Trait1", "Trait2" })
                    Ui(trait, slot.transform, typeof(Image), typeof(LootView)).GetComponent<LootView>().PropertyName = trait;
                Transform requirement = Ui("Requirement", slot.transform, typeof(Image)).transform;
                Label("Amount", requirement);
                Ui("Met", requirement, typeof(Image));
            }

            Transform cards = Inactive(Ui("Cards", go.transform)).transform;
            for (int i = 0; i < 6; i++)
            {
                GameObject card = Ui("Card" + (i + 1), cards, typeof(Image), typeof(Fader), typeof(FlipCard));
                // Cards sit in one row at x = -5, -3, -1, 1, 3 and 5.
                Spot(card, -5f + 2f * i, -3f, 1.5f, 2f);
                card.AddComponent<Button>().onClick.AddListener(card.GetComponent<FlipCard>().OnClicked);
            }

            TextButton("Leave", go.transform, "Leave", town.OnLeaveClicked);
        }

        static void Spot(GameObject go, float x, float y, float width = 0f, float height = 0f)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.localPosition = new Vector3(x, y, 0f);
            rect.sizeDelta = new Vector2(width, height);
        }
    }
}
