/*
 * Small helpers: random ranges forwarded to Unity, and conversion of input into camera-relative
 * movement.
 */
using UnityEngine;

namespace pan
{
    public class U : MonoBehaviour
    {

        public static float Range(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// The integer overload follows Unity's rule that max is exclusive, so Range(0, 3) yields
        /// 0, 1 or 2.
        /// </summary>
        public static int Range(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        internal static float Random(float v1, float v2)
        {
            return UnityEngine.Random.Range(v1, v2);
        }

        /// <summary>
        /// Flattens the camera's forward vector onto the ground and derives its right-hand side.
        /// With the camera facing +z, an input of (1,0,0) gives (1,0,0), returned negated as
        /// (-1,0,0).
        /// </summary>
        public static Vector3 GetCameraCorrectedAxis(Vector3 moveVector, Camera camera)
        {

            Vector3 forward = camera.transform.forward;
            forward.y = 0;
            // A camera looking straight down leaves forward as zero after flattening, so the
            // result is zero.
            forward.Normalize();

            Vector3 right = new Vector3(forward.z, 0, -forward.x);

            moveVector = forward * moveVector.z + right * moveVector.x;

            return -moveVector;
        }
    }
}
