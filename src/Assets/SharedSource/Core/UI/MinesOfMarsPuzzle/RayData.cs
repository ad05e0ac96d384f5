/*
 * Data for one puzzle ray: its two rune links and whether the solution needs it lit.
 */
using UnityEngine;

public class RayData : MonoBehaviour
{
	public bool required;

    public Vector2Int link0;
    public Vector2Int link1;
}
