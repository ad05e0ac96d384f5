/*
 * Calls ResetObject on each assigned scriptable object when the component awakes or from the
 * ResetData context menu, skipping empty slots.
 */
using UnityEngine;

public class DataResetter : MonoBehaviour
{
	public ResettableScriptableObject[] resettableScriptableObjects = new ResettableScriptableObject[0];

	private void Awake()
	{
		Reset();
	}

	[ContextMenu("ResetData")]
	public void Reset()
	{
		for (int i = 0; i < resettableScriptableObjects.Length; i++)
		{
			if (resettableScriptableObjects[i])
			{
				resettableScriptableObjects[i].ResetObject();
			}
		}
	}
}
