/*
 * Swings the object along local x by amplitude times the sine of (timeOffset + time) times speed.
 */
using UnityEngine;

public class IntroWater : MonoBehaviour
{
	public float amplitude = 1f;

	public float speed = 1f;

	public float timeOffset;

	private void Update()
	{
		base.transform.localPosition = Vector3.right * Mathf.Sin((timeOffset + Time.time) * speed) * amplitude;
	}
}
