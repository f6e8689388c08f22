// Part of the start: the loot parts of the game scene, as the scene file would hold them: the callout prefab of the two
// CalloutHosts, the places callouts fly to (the Sidebar's stats and slots, the FamePanel), the icons of the hero's
// item and trait slots and the items-on-ground view. They go under the objects the HUD part built, found by path.
using Assets._Project.Scripts;
using UnityEngine;
using UnityEngine.UI;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildLootTargets()
        {
            GameObject callout = CalloutPrefab("Callout").gameObject;
            _hudCanvas.GetComponentInChildren<CalloutHost>().Callout = callout;
            _worldCanvas.GetComponentInChildren<CalloutHost>().Callout = callout;

            Transform view = _hudCanvas.transform.Find("Sidebar").Find("Info Panel").Find("Character View");
            LootTarget(view.Find("HeroStat_Money"), TargetType.Money);
            LootTarget(view.Find("HeroStat_Life"), TargetType.Lifespan);
            LootTarget(view.Find("HeroStat_Strength"), TargetType.Strength);
            LootTarget(view.Find("HeroStat_Damage"), TargetType.Damage);
            foreach (string slot in new[] { "Item1", "Item2", "Trait1", "Trait2" })
            {
                Transform stat = view.Find("HeroStat_" + slot);
                stat.gameObject.AddComponent<LootView>().PropertyName = slot;
                LootTarget(stat, slot.StartsWith("Item") ? TargetType.Item : TargetType.Trait);
            }
            Ui("CalloutTarget", _hudCanvas.transform.Find("FamePanel"), typeof(LootCalloutTarget));

            // Slot i picks up the i-th item lying on the player's node.
            Label("ItemsOnGroundTitle", view, I2.Loc.ScriptLocalization.Get("Items On Ground"));
            GameObject items = Ui("ItemsOnGround", view, typeof(ItemsOnNodeView));
            ItemsOnNodeView itemsView = items.GetComponent<ItemsOnNodeView>();
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                Button("Item" + i, items.transform, () => itemsView.ItemClicked(index), typeof(LootView));
            }
        }

        static void LootTarget(Transform parent, TargetType type)
        {
            Ui("CalloutTarget", parent, typeof(LootCalloutTarget)).GetComponent<LootCalloutTarget>().type = type;
        }

        // A callout prefab: an image that flies to its target, with a shadowed text.
        static Callout CalloutPrefab(string name)
        {
            return Prefab(() =>
            {
                GameObject go = Ui(name, null, typeof(Image), typeof(Scaler), typeof(Callout));
                Ui("Text", go.transform, typeof(Text), typeof(Shadow));
                return go;
            }).GetComponent<Callout>();
        }
    }
}
