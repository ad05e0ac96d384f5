// The tester keys of a development build (host; no Unity counterpart): Tester on the managers root, its fields set
// to the world's own assets as the editor's development scene has them.
using LastPrincess.Tutorial;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        static void TesterParts(Transform root)
        {
            Add<Tester>(Go("Tester", root), "dialogue", Load<Dialogue>("Story/Dialogues/Elder"), "quest", Load<Quest>("Story/Quests/ClearTheWell"),
                "store", Load<Store>("Stores/Store_Scribe"), "crafter", Load<Crafter>("Recipes/Crafter"), "puzzle", Load<LockpickPuzzle>("Puzzles/DoorLock"),
                "tutorial", root.GetComponentInChildren<CraftingTutorial>(true), "tutorialAsset", Load<TutorialAsset>("Guides/BombTutorial"),
                "cinematic", Load<Cinematic>("Ending/ForestEdge"), "testerBattle", Load<Battle>("Battles/Training"),
                "battles", new[] { Load<Battle>("Battles/Forest"), Load<Battle>("Battles/Training"), Load<Battle>("Mines/NodeBattle"),
                    Load<Battle>("Battles/Warmachine"), Load<Battle>("Ending/DreamBattle") },
                "warmachineBattle", Load<Battle>("Battles/Warmachine"));
        }
    }
}
