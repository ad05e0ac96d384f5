using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pair object to store a pair of locations, and the dots placed between
/// </summary>
[SelectionBase]
public class MapDots : MonoBehaviour
{
    /// <summary>
    /// Pair of nodes
    /// </summary>
    public MapNode nodeA;
    /// <summary>
    /// Both nodes must be assigned. Awake reads each one's revealAnimator and GetDots reads their
    /// locations.
    /// </summary>
    public MapNode nodeB;
    /// <summary>
    /// Revealed in list order when a reveal ends at the connection's locB, and in reverse when it
    /// ends at locA.
    /// </summary>
    public List<Transform> dots = new List<Transform>();

    /// <summary>
    /// The corresponding map connection.
    /// </summary>
    public MapConnection mapConnection;

    /// <summary>
    /// Any reaction that can be triggered when passing through this connection.
    /// </summary>
    public SceneReaction sceneReaction;

    /// <summary>
    /// mapConnection must be assigned. A hidden connection deactivates its own GameObject here
    /// until RevealLocationsRoutine turns it back on.
    /// </summary>
    private void Awake()
    {
        // initialize with the state of the MapConnection
        gameObject.SetActive(mapConnection.visible);

        // if it is visible,
        if (mapConnection.visible)
        {
            // stop the reveal animation

            if (nodeA.revealAnimator)
                nodeA.revealAnimator.gameObject.SetActive(false);

            // Reveal animators on both ends of an already visible connection are switched off so
            // they do not replay.
            if (nodeB.revealAnimator)
                nodeB.revealAnimator.gameObject.SetActive(false);
        }
    }
}
