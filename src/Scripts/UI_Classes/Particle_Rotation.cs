using UnityEngine;

public class ParticleRotation : MonoBehaviour {

	/// <summary>
	/// Degrees per second around Z. Scaled time means it stops when the time scale is 0.
	/// </summary>
	public float speed = 10f;
	
	// Update is called once per frame
	void Update () {
		//rotate particle around
		transform.eulerAngles += (new Vector3 (0, 0, speed)) * Time.deltaTime;
	}
}
