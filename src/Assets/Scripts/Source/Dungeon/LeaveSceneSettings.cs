/*
 * Holds an icon and a next Location. Awake publishes the latest instance statically, and
 * OnValidate renames the object.
 */
using UnityEngine;

public class LeaveSceneSettings : Interactable
{
    public Sprite icon;
    public Location nextLocation;

    public static LeaveSceneSettings Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnValidate()
    {
        name = GetType().Name;
    }
}
