/*
 * Exposes a static Initialized flag that always returns false.
 */
using UnityEngine;

//Fake Steam Manager
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get { return false; } }
}
