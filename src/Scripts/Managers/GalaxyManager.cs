using UnityEngine;

//Fake Galaxy Manager, the GOG counterpart of SteamManager: the GOG Galaxy client is never initialised
[DisallowMultipleComponent]
public class GalaxyManager : MonoBehaviour
{
	public static bool Initialized { get { return false; } }
}
