/*
 * Static helpers for random values, ground-plane rectangle tests, camera-relative movement, deep
 * copies through binary serialization, and delayed spawning.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace pan
{
public class u : MonoBehaviour {

 
    public static int Random(int min, int max)
    {

        // Unity's integer Range excludes max, so Random(0, 3) returns 0, 1 or 2, while the float
        // overload includes both ends.
        return UnityEngine.Random.Range(min, max );
    }
    public static float Random(float min, float max)
    {

        return UnityEngine.Random.Range(min, max);
    }

    public static bool HeadOrTails()
    {
        // Draws a float in [0,1] and returns true only when it exceeds 0.5.
        return Random(0, 1f) > 0.5f;

    }

    internal static bool Vector3IsInsideRect(Vector3 p, Rect r)
    {
        // Tests the point's x and z against a span of width on either side of r.x and height on
        // either side of r.y. The y value is ignored and the bounds are strict.
        if (p.x > r.x - r.width && p.x< r.x + r.width && p.z > r.y - r.size.y && p.z < r.y + r.size.y)
            return true;

        return false;
    }

    public static Vector3 GetCameraCorrectedAxis(Vector3 moveVector, Camera camera)
    {
        // Camera forward is flattened onto the ground plane, and h is perpendicular to it. For
        // example, forward (0,0,1) gives h (1,0,0), so input (1,0,0) maps to h and comes back
        // negated as (-1,0,0). A camera looking straight down gives a zero vector and so a zero
        // result.
        Vector3 v = camera.transform.forward;
        v.y = 0;
        v.Normalize();
        Vector3 h = new Vector3(v.z, 0, -v.x);

        moveVector = v * moveVector.z + h * moveVector.x;
        return -moveVector;
    }

    public static object DeepClone(System.Object obj)
    {
        using (var ms = new MemoryStream())
        {
            var formatter = new BinaryFormatter();
            // Every object in the graph must be serializable, or Serialize throws.
            formatter.Serialize(ms, obj);
            ms.Position = 0;

            return (object)formatter.Deserialize(ms);
        }
    }

    internal static float Distance(Vector3 globalPosition1, Vector3 globalPosition2)
    {
        return Vector3.Distance(globalPosition1, globalPosition2);
    }

    /// <summary>
    /// Waits only when run as a coroutine through StartCoroutine, and spawns the object after delay
    /// seconds of scaled time.
    /// </summary>
    public static IEnumerator InstantiateWithDelay(GameObject obj, Vector3 position, Quaternion rotation, float delay)
    {
        WaitForSeconds wait=new WaitForSeconds(delay);
        yield return wait;
        Instantiate(obj, position, rotation);
    }
}
}
