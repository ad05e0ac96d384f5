/*
 * Event asset that fades to a fixed memory-player scene and plays the assigned memory there.
 */
using UnityEngine;

[Name("Play Memory")]
	public class PlayMemory : GameEvent
	{
		/// <summary>
		/// Private field, so every instance loads the same scene.
		/// </summary>
		private string sceneName = "SCN_MemoryPlayer";
		public Memory memory;

		public override void Execute()
		{
			SceneController.Instance.FadeAndLoadScene(sceneName, () => 
			{ 
				// Runs in the first callback, after the memory-player scene has loaded.
				MemoryPlayer.Instance.PlayMemory(memory);
			});
		}
	}
