/*
 * Cinematic assets. A Cinematic holds the camera start settings, its pre-start and end event
 * collections, an optional scene and battle, and ordered lists of acts and spawns. Each act owns
 * its tracks and its start and end event collections. CinematicAction is the abstract step type
 * whose Perform coroutine is run with a supplied MonoBehaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Cinematic")]
public class Cinematic : ScriptableObject
{
	public bool overrideCameraStart;
	public Vector2 startCameraPosition = Vector2.zero;
	public float startCameraSize = 8;
	public EventCollection PreStartEventCollection;
	public EventCollection OnEndEventCollection;
	public string sceneName;
	public Battle battle;
	public List<CinematicAct> acts = new List<CinematicAct>();
	public List<CinematicSpawn> spawns = new List<CinematicSpawn>();
}

public class CinematicAct : ScriptableObject
{
	public Cinematic ownerCinematic;
	public List<CinematicTrack> tracks = new List<CinematicTrack>();
	public EventCollection OnStartEvents;
	[UnityEngine.Serialization.FormerlySerializedAs("eventCollection")]
	public EventCollection OnEndEvents;

	/// <summary>
	/// Destroying an act also destroys each of its tracks and both event collections, with
	/// allowDestroyingAssets set so that asset objects are removed too.
	/// </summary>
	void OnDestroy()
	{
		for (int i = 0; i < tracks.Count; i++)
		{
			DestroyImmediate(tracks[i], true);
		}
		DestroyImmediate(OnStartEvents, true);
		DestroyImmediate(OnEndEvents, true);
	}
}

public abstract class CinematicAction : ScriptableObject
{
	public CinematicTrack track;

	void OnValidate()
	{
		// Each validation hides the action from the Hierarchy window.
		hideFlags = HideFlags.HideInHierarchy;
	}

	public abstract System.Collections.IEnumerator Perform(MonoBehaviour behaviour);
}
