// The battle's action pieces on the managers root, as the editor's scene files hold them (host; no Unity counterpart):
// the tooltip's tag rows that an item's tooltip fills (BattleEnd.cs places its preview rows), the facing arrows around
// the playing unit, the team skill, the team attack overlay and the battle items window. In the village: an armory that
// gives a Bomb and lockpicks, then closes (its last event switches off the scene object set here), a training ground
// whose events bring two heroes into the party, give Hellaron his third skill by the party's alignment and start the
// training battle (Battles/Training), and a gate to the Warmachine's tunnel (Battles/Warmachine) until the mines reach it.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        static void ActionsInVillage(Transform village)
        {
            WorldInteractable("Armory", village, new Vector3(-2f, -4.5f, 0f), "Items/Armory");
            Set(Load<EventCollection>("Items/Armory").events[2], "obj", village.GetComponentsInChildren<Interactable>().First(i => i.name == "Armory").gameObject);
            WorldInteractable("TrainingGround", village, new Vector3(0f, -4.5f, 0f), "Battles/TrainingGround");
            WorldInteractable("WarmachineGate", village, new Vector3(2f, -4.5f, 0f), "Battles/WarmachineGate");
        }

        static void ActionParts(Transform root, Transform canvas)
        {
            BattleScreen screen = root.GetComponentInChildren<BattleScreen>(true);
            BattleTooltip tooltip = screen.GetComponentInChildren<BattleTooltip>(true);
            // The tooltip's tag rows (an item's damage, range, area and effects), each a group with its label and value.
            var tags = new GameObject[4];
            var labels = new TextLocalizer[4];
            var values = new TextMeshProUGUI[4];
            for (int i = 0; i < 4; i++)
            {
                tags[i] = Ui("Tag" + (i + 1), Get<GameObject>(tooltip, "descriptiveGroup").transform);
                labels[i] = MakeLocalized("TagLabel", tags[i].transform);
                values[i] = MakeText("TagValue", tags[i].transform);
            }
            Set(tooltip, "descriptiveTagGroups", tags);
            Set(tooltip, "descriptiveTagEffectLocalizers", labels);
            Set(tooltip, "descriptiveTagEffectValues", values);

            // The facing arrows: one a side of the unit, each with its shadow. Their raycaster stays the blank: the arrow keys
            // choose (a live one would let the mouse, resting mid-screen where the camera centres the unit, hover them).
            LookDirectionArrows arrows = root.GetComponentInChildren<LookDirectionArrows>(true);
            foreach (LookDirection direction in new[] { LookDirection.Up, LookDirection.Right, LookDirection.Down, LookDirection.Left })
            {
                GameObject arrow = Go("Arrow" + direction, arrows.transform);
                arrow.transform.localPosition = direction.AsWorldDirection();
                Add<LookDirectionArrow>(arrow, "lookDirection", direction, "spriteRenderer", arrow.AddComponent<SpriteRenderer>(),
                    "shadowRenderer", Go("Shadow", arrow.transform).AddComponent<SpriteRenderer>());
            }

            Set(root.GetComponentInChildren<PlayerController>(true), "teamSkill", Load<TeamSkill>("Skills/TeamAttack"));
            GameObject overlay = Ui("TeamAttackOverlay", canvas);
            overlay.AddComponent<Animator>();
            TeamAttackOverlay team = Add<TeamAttackOverlay>(overlay);
            Transform duo = Get<GameObject>(team, "duoAttack").transform;
            Set(team, "duoSprites", Many<Image>("DuoSprite", duo, 2));
            Set(team, "duoSpritesBG", Many<Image>("DuoBG", duo, 2));

            GameObject items = Ui("BattleItemsWindow", screen.transform);
            Add<BattleItemsWindow>(items, "closeButton", MakeButton("CloseItemsButton", items.transform),
                "selectablesContainer", Ui("ItemList", items.transform).transform);
        }
    }
}
