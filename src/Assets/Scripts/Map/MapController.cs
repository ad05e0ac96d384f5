using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The main controller for the game world.
/// </summary>
public class MapController : Singleton<MapController>
{
    /// <summary>
    /// A reference to all defined nodes and their connections.
    /// </summary>
    public MapInfo mapInfo;
    public AnimationCurve zoomCurve = DCVariables.SimpleAnimCurve;
    public List<MapNode> nodes = new List<MapNode>();
    public List<MapDots> mapDots = new List<MapDots>();
    public MapNode currentNode;
    [SerializeField] private Transform player;
    [SerializeField] private GameObject interceptedPrefab;

    // private variables
    private int dotsRevealing;
    private bool shouldSave;
    /// <summary>
    /// Set for the whole of MovePlayer so NodeClicked ignores clicks during a walk.
    /// </summary>
    private bool movingPlayer;
    /// <summary>
    /// World units per second. Nodes 10 units apart take 2 seconds.
    /// </summary>
    private const float moveSpeed = 5f;
    /// <summary>
    /// Seconds for each dot or node to scale from zero to full size.
    /// </summary>
    private const float dotScaleTime = 0.05f;
    /// <summary>
    /// One list is reused for every reveal and cleared at the start of each RevealConnections.
    /// </summary>
    private List<MapConnection> pendingReveals = new List<MapConnection>();
    private CameraController cameraController;

    // helpers
    [SerializeField] private MapAudioComponent mapAudioComponent;

    // event collections
    private EventCollection OnRevealComplete;

    // system messages
    public static System.Action OnRevealNodesStart;
    /// <summary>
    /// Static events, so subscriptions are not tied to any one controller and persist across scene
    /// loads until removed.
    /// </summary>
    public static System.Action OnRevealNodesEnd;


    /// <summary> Awake implemented from Singleton </summary>
    public override void InstanceAwake()
    {
        // if we have a GameManager
        if (GameManager.Instance)
        {
            // find the starting node
            currentNode = GetNode(GameManager.CurrentNode);

            // if we did not find one
            if (currentNode == null)
                // take the first one
                currentNode = nodes[0];
        }

        // subscribe all nodes to the clicked event
        nodes.ForEach(n => n.OnClick += NodeClicked);

        // if we have a valid node, set our position on that node
        if (currentNode)
            player.transform.position = currentNode.transform.position;

    }
    /// <summary> Unity Start </summary>
    private void Start()
    {
        // The camera is warped to the player after each scene load.
        SceneController.Instance.OnSceneLoaded += UpdatePosition;
    }

    /// <summary> Update the position of the camera to the player's position. </summary>
    private void UpdatePosition()
    {
        // cameraController is first assigned here. MovePlayer depends on a scene load having run
        // this before any node is clicked.
        cameraController = CameraController.Instance;
        cameraController.WorldWarp(player.transform.position);
    }
    /// <summary> Unity OnDestroy </summary>
    private void OnDestroy()
    {
        // unsubscribe all nodes from the clicked event
        nodes.ForEach(n => n.OnClick -= NodeClicked);
        // Removes the handler so SceneController does not call into a destroyed controller.
        SceneController.Instance.OnSceneLoaded -= UpdatePosition;
    }

    #region Reveal Behaviours

    /// <summary> Prepares a reveal by subscribing a routine to the OnTransitionComplete event in SceneController </summary>
    private void PrepareReveal()
    {
        // StartReveal removes itself, so one PrepareReveal gives exactly one reveal.
        SceneController.Instance.OnTransitionCompletePersistent += StartReveal;
    }

    /// <summary> Starts the reveal action </summary>
    private void StartReveal()
    {
        // Paired with the RemoveGameState at the end of RevealLocationsRoutine.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
        OnRevealNodesStart?.Invoke();
        // Removed before the routine starts so a later transition cannot start a second reveal.
        // When called directly, removing a handler that was never added does nothing.
        SceneController.Instance.OnTransitionCompletePersistent -= StartReveal;
        StartCoroutine(RevealLocationsRoutine(pendingReveals));
    }

    /// <summary>
    /// Reveals connections on the map.
    /// </summary>
    /// <param name="revealMapConnections">the settings to use for the reveal. <see cref="MapConnection"/> </param>
    public void RevealConnections(RevealMapConnections revealMapConnections)
    {
        // provide context to coroutine
        shouldSave = revealMapConnections.autosave;
        // Kept so the routine can run them after every dot has finished.
        OnRevealComplete = revealMapConnections.OnCompleteEvents;

        // clear any previous values
        pendingReveals.Clear();

        // to avoid a nasty sequence break, we only want 
        // connections that aren't already revealed,
        // so don't add the pending reveal if the connection 
        // is already visible
        foreach (var connection in revealMapConnections.connections)
        {
            // Connections with no MapDots in mapDots are skipped along with already visible ones,
            // so they are never revealed.
            var dots = mapDots.Find(dots => dots.mapConnection == connection);
            if (dots && !dots.mapConnection.visible)
                pendingReveals.Add(connection);
        }

        // if we need to wait for a scene transition,
        if (revealMapConnections.waitForSceneTransition)
            // prepare
            PrepareReveal();
        else // otherwise
            StartReveal(); // reveal
    }

    /// <summary> 
    /// The implementation for revealing map locations.
    /// </summary>
    private IEnumerator RevealLocationsRoutine(List<MapConnection> connections)
    {
        // wait a second
        yield return YieldReturns.oneSecond;

        // for each connection that we want to reveal
        foreach (var connection in connections)
        {
            // find if we're starting from locB
            var startingFromA = false;

            // the current node is locB
            if (currentNode.location == connection.locB)
                // so we're starting from locB
                startingFromA = true;

            // locB has been cleared
            else if (connection.locB.cleared || connection.locB.open)
                // so we're starting from locB
                startingFromA = true;

            // if we're not starting from B
            if (!startingFromA)
                // find node A
                GetNode(connection.locA);

            // else if we are
            else
                // get node B
                GetNode(connection.locB);

            // find the node we'll end on
            var endNode = startingFromA ? GetNode(connection.locA) : GetNode(connection.locB);

            // open both locations
            connection.locA.open = true;
            // Must stay after the direction test above, which reads locB.open. Because these flags
            // change inside the loop, a later connection whose locB was opened earlier in the same
            // batch counts as starting from locB.
            connection.locA.visible = true;
            connection.locB.open = true;
            connection.locB.visible = true;

            // if the connection isnt visible
            if (!connection.visible)
            {
                // make it visible
                connection.visible = true;

                // find the dots for the connection
                var dot = mapDots.Find(dots => dots.mapConnection == connection);

                // create a list of the dot transforms, in the correct order for
                // revealing, in the correct order
                var dotTransforms = new List<Transform>(dot.dots);
                // if we're moving towards locA, we need to reverse it
                if (startingFromA)
                    dotTransforms.Reverse();

                // reset the transforms
                foreach (var t in dotTransforms)
                    t.localScale = Vector3.zero;

                // turn them on
                dot.gameObject.SetActive(true);

                // if our end node has a reveal animation
                if (endNode.revealAnimator)
                    // turn it on
                    endNode.revealAnimator.enabled = true;

                // start revealing the dots
                StartCoroutine(RevealDots(dotTransforms, endNode));
            }

            // continue iterating
        }

        // finish when all dots have revealed
        while (dotsRevealing > 0)
            yield return null;

        // remove the game state
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);


        // Fires after the game state is removed, before the completion events and the autosave.
        OnRevealNodesEnd?.Invoke();

        // execute complete event
        OnRevealComplete?.Execute();

        // after we've revealed, if we've enabled autosave,
        if (shouldSave)
            // autosave
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AutoSave);

        // clean up - stop any errant coroutines
        base.StopAllCoroutines();
    }

    /// <summary>
    /// Reveals dots in succession
    /// </summary>
    /// <param name="dots">The ordered list of dots to reveal.</param>
    /// <param name="endNode">The node revealed at the end.</param>
    private IEnumerator RevealDots(List<Transform> dots, MapNode endNode)
    {
        // start revealing dots
        dotsRevealing++;

        // a constant time delta to reveal dots, as we want
        // travel speed along a connection to be consistent
        var timeDelta = 3f / dots.Count;
        // A fixed total of about 3 seconds per connection: 10 dots wait 0.3 s each, 20 wait 0.15 s
        // each. The WaitForSeconds is built once and reused for every dot.
        var returnTime = new WaitForSeconds(timeDelta);

        // for each dot
        foreach (var dot in dots)
        {
            // play it's sound
            mapAudioComponent.PlayDot();

            // scale back to full size
            StartCoroutine(dot.ScaleTo(Vector3.one, dotScaleTime));

            // Scaling runs in its own coroutine, so the next dot starts after timeDelta regardless
            // of the scale time.
            yield return returnTime;
        }

        // wait a little as the last dot scales
        yield return YieldReturns.quarterSecond;

        // play sound
        mapAudioComponent.PlayLocation();

        // ensure the node is still on
        if (!endNode.gameObject.activeSelf)
        {
            // A hidden end node is shown from zero scale and waited on, so UpdateState runs on an
            // active, full-size node.
            endNode.gameObject.SetActive(true);
            endNode.transform.localScale = Vector3.zero;
            yield return endNode.transform.ScaleTo(Vector3.one, dotScaleTime);
        }

        // update the node's state
        endNode.UpdateState();

        // wait a little as the final node completes its reveal
        yield return YieldReturns.quarterSecond;

        // revealing complete
        dotsRevealing--;
    }

    #endregion

    /// <summary>
    /// Handles a clicked node.
    /// </summary>
    private void NodeClicked(MapNode node)
    {
        // Clicks during a walk are ignored rather than queued.
        if (movingPlayer)
            return;

        // if we're already on that node, 
        if (currentNode == node)
            // force-execute it
            currentNode.Execute();
        // otherwise
        else
            // move there
            StartCoroutine(MovePlayer(node));
    }

    /// <summary>
    /// Moves the player along a valid path to the designated node.
    /// </summary>
    private IEnumerator MovePlayer(MapNode endNode)
    {
        // movingPlayer and the Animation state are set together. Each exit below (no path,
        // interception, arrival) clears both.
        movingPlayer = true;
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);

        // pan the camera towards the end node
        cameraController.WorldLookAt(endNode.transform.position);

        // get a path to the node along nodes that are visible
        var nodePath = FindPathToNode(endNode);

        // no path to the node, so end the coroutine
        if (nodePath == null)
        {
            // The no-path exit must undo both flags, or later clicks would be ignored.
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
            movingPlayer = false;
            yield break;
        }

        // traverse the path
        for (var i = 1; i < nodePath.Count; i++)
        {
            // Index 0 is the current node, so the walk starts at index 1.
            var nextNode = nodePath[i];

            // get the connection and the dots
            var connection = mapInfo.GetConnection(currentNode, nextNode);
            // Looks up the dots by node pair in either order.
            var dots = mapDots.GetDots(currentNode, nextNode);

            // if the dots have a valid SceneReaction component with a will-react behaviour
            if (dots.sceneReaction && dots.sceneReaction.WillReact())
            {
                // calculate the interruption point
                var interruptionPoint = (currentNode.transform.position + nextNode.transform.position) / 2f;

                // move the player to the interruption point
                while (player.position != interruptionPoint)
                {
                    // MoveTowards returns the target itself once within one step, so the
                    // inequality eventually fails and the loop ends.
                    player.position = Vector3.MoveTowards(player.transform.position, interruptionPoint, moveSpeed * Time.deltaTime);
                    yield return null;
                }

                // show the interception prefab
                Instantiate(interceptedPrefab, player.transform.position, Quaternion.identity);

                // The intercepted prefab stays visible for one second before the reaction starts.
                yield return YieldReturns.oneSecond;
                // The game state is removed before React, so the reaction starts outside the
                // Animation state.
                AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);

                // play the scene reaction
                dots.sceneReaction.React();

                // we didn't finish our walk,
                // so set the player position on the claimed node
                SetPlayerOnNode(nextNode);

                // end the coroutine
                movingPlayer = false;
                // On interception nextNode is marked visited, but currentNode and
                // GameManager.CurrentNode keep the last node actually reached.
                yield break;
            }

            // move the player along the path
            while (player.position != nextNode.transform.position)
            {
                player.position = Vector3.MoveTowards(player.transform.position, nextNode.transform.position, moveSpeed * Time.deltaTime);
                yield return null;
            }

            // update the player state
            currentNode = nextNode;
        }

        // store the current node
        GameManager.CurrentNode = endNode.location.identifier;
        // The node is stored and the state removed before Execute, so Execute runs outside the
        // Animation state.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);

        // execute
        endNode.Execute();
        // Runs after Execute, so Execute sees the node's visited and cleared flags as they were
        // before this arrival.
        SetPlayerOnNode(endNode);
        // end the coroutine

        movingPlayer = false;
    }

    #region Node Linking Procedures
    /// <summary>
    /// Returns null when no node's location has this identifier.
    /// </summary>
    public MapNode GetNode(string identifier)
    {
        return nodes.Find(n => n.location.identifier == identifier);
    }
    public MapNode GetNode(Location location)
    {
        // Compares Location references. If several nodes share a location, the first in nodes
        // wins.
        return nodes.Find(n => n.location == location);
    }

    /// <summary>
    /// Finds a valid path for the player to take to node, or null if no adequate path could be found.
    /// </summary>
    private List<MapNode> FindPathToNode(MapNode endNode)
    {
        // Breadth-first over whole paths, so the first path to reach endNode has the fewest hops.
        // Only visited nodes may be passed through, but endNode itself need not be visited.
        var queue = new List<List<MapNode>>();

        // push the root node onto the queue
        var firstNodes = new List<MapNode>();
        firstNodes.Add(currentNode);
        queue.Add(firstNodes);

        // while the queue is not empty
        while (queue.Count > 0)
        {
            // dequeue the first nodes in line
            var path = queue[0];
            // Dequeues from the front. Each removal shifts the rest of the list.
            queue.RemoveAt(0);
            // find the last element in the path
            var lastNode = path[path.Count - 1];

            // iterate through its neighbours
            for (var i = 0; i < lastNode.neighbours.Count; i++)
            {
                // establish the next node
                var nextNode = lastNode.neighbours[i];

                // skip the node unless a visible connection
                // leads to it from the current one
                var mapConnection = mapInfo.GetConnection(lastNode, nextNode);
                // A listed neighbour is never walked to unless mapInfo holds a visible connection
                // from this node.
                if (mapConnection == null || !mapConnection.visible)
                    continue;

                // if the next node has been visited, or it is the end node, and it isn't already in the path,
                if ((nextNode.location.visited || nextNode == endNode) && path.Contains(nextNode) == false)
                {
                    // create a new path to the next node
                    var newPath = new List<MapNode>(path);
                    // Copies the path so sibling branches do not share one list. Contains blocks
                    // cycles within a path, but the same node can still be queued along several
                    // paths.
                    newPath.Add(nextNode);

                    // if we have found the end node
                    if (nextNode == endNode)
                        // return it as our path
                        return newPath;

                    // enqueue the next node
                    queue.Add(newPath);
                }
            }
        }

        // no valid path found to end node
        return null;
    }
    /// <summary> Marks a node as visited, clearing it if it clears automatically </summary>
    /// <param name="node"> The node to move on to </param>
    private void SetPlayerOnNode(MapNode node)
    {
        // visited is always set here, while cleared is only ever turned on, never off.
        node.location.visited = true;
        node.location.cleared = node.autoClear || node.location.cleared;
    }

    #endregion

    /// <summary>
    /// Runs in the editor on load and on every inspector change. nodes is rebuilt from children
    /// each time, so manual edits to it are overwritten.
    /// </summary>
    private void OnValidate()
    {
        nodes.Clear();
        var n = GetComponentsInChildren<MapNode>();

        // find the audio component if it isn't set
        if (mapAudioComponent == null)
            mapAudioComponent = GetComponentInChildren<MapAudioComponent>();

        foreach (var node in n)
            nodes.Add(node);

        if (!mapInfo)
            return;

        // Iterates backwards so RemoveAt does not skip the entry after a removed one.
        for (var i = mapInfo.mapConnections.Count - 1; i >= 0; i--)
        {
            var mapConnection = mapInfo.mapConnections[i];
            if (mapConnection == null)
            {
                mapInfo.mapConnections.RemoveAt(i);
                continue;
            }

            // A connection with no MapDots joining its two locations is destroyed as an asset. It
            // stays in the list as a destroyed reference until a later validation finds it equal
            // to null and removes it.
            var pair = mapDots.GetDots(mapConnection.locA, mapConnection.locB);
            if (pair == null)
                DestroyImmediate(mapConnection, true);
        }
    }

}
