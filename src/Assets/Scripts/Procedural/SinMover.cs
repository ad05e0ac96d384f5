/*
 * Moves the object along X from its start position, using a looping animation curve sampled at
 * time / smoothing and scaled by distance.
 */
using UnityEngine;

public class SinMover : MonoBehaviour
{
    public float distance = 3f;
    public float smoothing = 2.0f;
    public Vector3 offset = Vector3.zero;

    Vector3 originPos;
    [SerializeField] AnimationCurve curve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 1) }) { postWrapMode = WrapMode.Loop };

    void Start()
    {
        originPos = transform.position;
    }

    void Update()
    {
        // Only x is overwritten; the y and z of offset keep their Inspector values. With the
        // default curve, x ramps from 0 to distance every smoothing seconds and then jumps back.
        offset.x = curve.Evaluate(Time.time / smoothing) * distance;
        transform.position = originPos + offset;
    }
}
