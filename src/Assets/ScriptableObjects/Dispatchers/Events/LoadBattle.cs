/*
 * Event asset that fades into a battle's scene, sets the battle up, and then runs a nested
 * collection. The asset owns that collection and destroys it with itself.
 */
using UnityEngine;

[Name("Battle/Load Battle")]
	public class LoadBattle : GameEvent 
	{
		public Battle battle;
		public EventCollection eventCollection;

		public override void Execute()
		{

			// Callback order matches LoadScene: battle setup goes in the first callback, and the
			// owned collection in the second.
			SceneController.Instance.FadeAndLoadScene(battle.sceneName, () => 
			{ 
				BattleManager.Setup.SetupBattle(battle, true);
			}, eventCollection.Execute);
		}

		void OnDestroy()
		{
			// The true argument allows destroying the owned collection asset.
			DestroyImmediate(eventCollection, true);
		}
	}
