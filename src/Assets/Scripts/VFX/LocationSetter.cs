/*
 * On Start, marks the configured location as open, visible and visited and publishes it as
 * GameManager's current location and to the player screen. The current node is updated only when
 * isNodeLocation is set.
 */
using UnityEngine;

public class LocationSetter : MonoBehaviour {
    [SerializeField]
    private Location location;

    [SerializeField]
    private bool isNodeLocation = false;

    void Start() {
        if (isNodeLocation) {
            GameManager.CurrentNode = location.identifier;
        }

        location.open = true;
        location.visible = true;
        location.visited = true;

        GameManager.CurrentLocation = location.identifier;
        GameManager.CurrentLocationNameKey = location.nameIdentifier;
        PlayerScreen.Instance.SetLocationKey(location.nameIdentifier);
    }

    /// <summary>
    /// In the editor, names the object after its type, reports a missing location, and pins the
    /// object to the world origin.
    /// </summary>
    private void OnValidate() {
        name = GetType().ToString();

        if (location == null) {
            Debug.LogError("No Location set in LocationSetter.", this);
        }

        transform.position = Vector3.zero;
    }
}
