/*
 * Deactivates its own GameObject whenever it is enabled on a console platform.
 */
using UnityEngine;

public class DisableOnConsoleVersion : MonoBehaviour
{
	private void OnEnable()
	{
		if (pan.PlatformManager.IsConsole())
		{
			gameObject.SetActive(value: false);
		}
	}
}
