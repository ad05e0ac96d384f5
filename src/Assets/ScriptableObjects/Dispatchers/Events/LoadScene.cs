/*
 * Event asset that fades to a named scene and runs two event collections at two points of the
 * load. ExecuteSceneLoadEvents is the first callback given to FadeAndLoadScene.
 * ExecuteTransitionCompleteEvents is the second; it can show the player UI and ends with an
 * optional autosave.
 */
using UnityEngine;

[Name("Scene/Load Scene")]
	public class LoadScene : GameEvent
	{
		public string sceneName;
		public bool showUI;
		public bool autoSave;
		public bool isFairy;
		public float transitionTime;
		/// <summary>
		/// Optional map location whose identifier becomes GameManager.CurrentNode.
		/// </summary>
		public Location nextNode;

		public EventCollection sceneLoadEvents;
		public EventCollection transitionCompleteEvents;

		public override void Execute()
		{
			// CurrentNode is set before the load starts, so the loaded scene already sees the new
			// node.
			if (nextNode)
			{
				GameManager.CurrentNode = nextNode.identifier;
			}
			// isFairy and transitionTime are passed straight through to the scene controller.
			SceneController.Instance.FadeAndLoadScene(sceneName, ExecuteSceneLoadEvents, ExecuteTransitionCompleteEvents, isFairy, transitionTime);
		}

		void ExecuteSceneLoadEvents()
		{ 
			sceneLoadEvents.Execute();
		}

		/// <summary>
		/// The UI is shown before the events run. The autosave is broadcast only after they have
		/// made their changes.
		/// </summary>
		void ExecuteTransitionCompleteEvents()
		{ 
			if (showUI)
			{
				PlayerScreen.Instance.Show();
			}

			transitionCompleteEvents.Execute();

			if (autoSave)
			{
				AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AutoSave);
			}
		}

	}
