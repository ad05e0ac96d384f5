/*
 * Keeps a static pool of facing arrows shared across managers. An arrow whose unit is null counts
 * as free and is reused; otherwise a new one is instantiated from the awake instance's prefab.
 * RemoveArrow only drops an arrow from the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacingArrowsManager : MonoBehaviour
{
	public static Transform InstanceTransform;
	private static FacingArrowsManager Instance;
	public FacingArrow arrowPrefab;
	private static List<FacingArrow> arrows = new List<FacingArrow>();

	private void Awake()
	{
		Instance = this;
		InstanceTransform = base.transform;
	}

	public static void CreateArrowForUnit(Unit unit)
	{
		FacingArrow availableArrow = GetAvailableArrow();
		availableArrow.SetUnit(unit);
	}

	public static void RemoveArrow(FacingArrow arrow)
	{
		arrows.Remove(arrow);
	}

	private static FacingArrow GetAvailableArrow()
	{
		FacingArrow facingArrow = arrows.Find((FacingArrow ar) => ar.unit == null);
		if (facingArrow == null)
		{
			facingArrow = Object.Instantiate(Instance.arrowPrefab);
			arrows.Add(facingArrow);
		}
		return facingArrow;
	}
}
