/*
 * Each frame raises keyPressedEvent when the key goes down, else keyReleasedEvent when it comes
 * up; the key defaults to the right mouse button.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeyListener : MonoBehaviour
{
	public KeyCode key = KeyCode.Mouse1;

	public UnityEvent keyPressedEvent;

	public UnityEvent keyReleasedEvent;

	private void Update()
	{
		if (Input.GetKeyDown(key))
		{
			keyPressedEvent.Invoke();
		}
		else if (Input.GetKeyUp(key))
		{
			keyReleasedEvent.Invoke();
		}
	}
}
