/*
 * Asset for a map location with live open, cleared, visible and visited flags. The flags are
 * loaded from a save or reset to their start values, and the identifier defaults to the asset
 * name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Location")]
public class Location : ScriptableObject
{
    public string identifier = string.Empty;
    [LocalizationKey] public string nameIdentifier = string.Empty;

    public int hash = 0;

    /// <summary>
    /// Live state, changed during play and restored by LoadFromSave or OnReset.
    /// </summary>
    public bool open = false;
    public bool cleared = false;
    public bool visible = false;
    public bool visited = false;

    /// <summary>
    /// Defaults used by OnReset for a new game.
    /// </summary>
    public bool startOpen = false;
    public bool startCleared = false;
    public bool startVisible = false;
    public bool startVisited = false;

    public string LocalizedName => LocalizationManager.GetString(nameIdentifier);

    /// <summary>
    /// Copies the four saved flags; the identifier, hash and start values are left untouched.
    /// </summary>
    public void LoadFromSave(SavedWorld.SavedLocation savedLocation)
    {
        open = savedLocation.open;
        cleared = savedLocation.cleared;
        visible = savedLocation.visible;
        visited = savedLocation.visited;
    }

    public void OnReset()
    {
        open = startOpen;
        cleared = startCleared;
        visible = startVisible;
        visited = startVisited;
    }

    #region Editor

    private void OnValidate()
    {
        // Only fills an empty identifier, so a value set by hand survives validation.
        if (string.IsNullOrEmpty(identifier))
        {
            identifier = name;
        }
    }


    #endregion
}
