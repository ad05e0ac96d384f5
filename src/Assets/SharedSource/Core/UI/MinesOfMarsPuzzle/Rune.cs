/*
 * Holds one rotatable puzzle rune with twelve way slots. offset counts the steps turned, and the
 * visual turns 30 degrees per step. GetAbsoluteWay maps a fixed direction to the slot that lies
 * there after rotation. Clicking its button turns it one step in the negative direction, and every
 * turn asks the parent controller to re-evaluate the rays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rune : MonoBehaviour
{
    [SerializeField]
    private List<bool> ways = new List<bool>();
    
	public int offset;
    [SerializeField]
    private Transform waysTransform;

    public Button rotateButton;

    private MinesPuzzleController puzzleController;

    private const int waysCount = 12;

    public void Awake()
    {
        puzzleController = GetComponentInParent<MinesPuzzleController>();
        waysTransform.Rotate(0, 0, 360 * offset / waysCount);

        rotateButton.onClick.AddListener(() => RotateRune(-1));
    }

    public void RotateRune(int dir)
    {
        waysTransform.Rotate(0, 0, (360f * dir) / waysCount);
        offset += dir;
        var index = puzzleController.GetRuneIndex(this);
        puzzleController.UpdateRays();
    }

    public bool GetAbsoluteWay(int w)
    {
        // Example: with offset 5, asking for way 3 reads slot Mod(8, 12) = 8.
        var way = MathfExtensionMethods.Mod(w + offset, waysCount);
        return ways[way];
    }

    private void OnDrawGizmos()
    {
        for (int n = 0; n < ways.Count; n++)
        {
            Gizmos.color = ways[n] ? Color.cyan : Color.red;
            Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, 0, n * -360 / waysCount) * Vector3.up);
        }
    }
}
