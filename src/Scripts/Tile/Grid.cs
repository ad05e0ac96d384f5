using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Grid : MonoBehaviour
{
    private static Grid instance;
    /// <summary>
    /// The getter assigns through the setter, so a lazy lookup also broadcasts GridChanged. The
    /// broadcast happens only when the instance actually changes.
    /// </summary>
    public static Grid Instance
    {
        get
        {
            if(instance == null)
            {
                Instance = FindObjectOfType<Grid>();
            }
            return instance;
        }
        set
        {
            if (instance != value)
            {
                AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GridChanged, value);
            }
            instance = value;
        }
    }

    private static bool visible = true;
    /// <summary>
    /// Property for toggling the grid visibility
    /// </summary>
    public static bool Visible
    {
        get
        {
            return visible;
        }

        set
        {
            visible = value;
            // Uses the field, not Instance, so changing visibility never triggers a scene search.
            // With no grid, only the flag is stored.
            if (instance)
            {
                instance.gameObject.SetActive(visible);
            }
        }
    }

    private static bool tileFillVisible = true;
    /// <summary>
    /// Property for toggling the tile fill visibility
    /// </summary>
    public static bool TileFillEnabled
    {
        get
        {
            return tileFillVisible;
        }

        set
        {
            tileFillVisible = value;
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GridTileFillChanged, value);
        }
    }

    /// <summary>
    /// Enum for the different ways the grid can be displayed
    /// </summary>
    public enum GridStyle
    {
        Full,
        Faded,
        Disabled
    }

    internal static string k_GridStylePrefKey = "GridStyle";
    internal static string k_GridTileFillPrefKey = "TileFillEnabled";

    private static GridStyle gridStyle = GridStyle.Full;
    /// <summary>
    /// Property to set the grid style to any of the three possibilities
    /// </summary>
    public static GridStyle Style
    {
        get
        {
            return gridStyle;
        }

        set
        {
            gridStyle = value;
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GridStyleChanged, value);
        }
    }

    public Vector2 size = new Vector2(6, 6);
    public List<Tile> tileList = new List<Tile>();
    public Dictionary<Vector2, Tile> tiles = new Dictionary<Vector2, Tile>();

    private void Awake()
    {
        Instance = this;
        SetUpTileDictionary();
    }

    private void Start()
    {
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimStarted, Show);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, Show);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.CinematicPrepared, Hide);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.CinematicStarted, Hide);

        // Applies a visibility that was set before this grid existed.
        if(!Visible)
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimStarted, Show);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, Show);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.CinematicPrepared, Hide);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.CinematicStarted, Hide);
    }

    /// <summary>
    /// Method to show the grid and broadcast its visibility change
    /// </summary>
    public static void Show()
    {
        // No broadcast when nothing changes. Listeners only hear real toggles.
        if (Visible)
        {
            return;
        }
        Visible = true;
        Instance.gameObject.SetActive(true);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GridVisibilityChanged, visible);
    }

    /// <summary>
    /// Method to hide the grid and broadcast its visibility change
    /// </summary>
    public static void Hide()
    {
        if (!Visible)
        {
            return;
        }
        // The Visible setter also deactivates the grid object.
        Visible = false;
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GridVisibilityChanged, visible);
    }

    /// <summary>
    /// Method that returns true if the position passed is inside the grid boundaries
    /// </summary>
    /// <param name="coordinates">Position in 2D space to be checked</param>
    /// <returns>Returns true if the position passed is inside the grid boundaries</returns>
    public bool AreCoordinatesInBounds(Vector2 coordinates)
    {
        // Valid range is 0 to size minus 1 on each axis. For a 6 by 6 grid, (5, 5) is inside and
        // (6, 0) is not.
        return coordinates.x >= 0 && coordinates.y >= 0 && coordinates.x < size.x && coordinates.y < size.y;
    }

    /// <summary>
    /// Method that returns a certain tile given a tile id
    /// </summary>
    /// <param name="tileID">Tile id to get the tile from</param>
    /// <returns>The tile queried</returns>
    public static Tile GetTile(int tileID)
    {
        // Throws for an ID outside tileList. IDs are positions in the order
        // GetComponentsInChildren returned the tiles.
        return Instance.tileList[tileID];
    }

    /// <summary>
    /// Method that returns a certain tile given a pair of coordinates
    /// </summary>
    /// <param name="coordinates">Tile coordinates to get the tile from</param>
    /// <returns>The tile queried</returns>
    public static Tile GetTile(Vector2 coordinates)
    {
        // Throws KeyNotFoundException for coordinates without a tile. Use the out overload when a
        // miss is possible.
        return Instance.tiles[coordinates];
    }

    /// <summary>
    /// Returns false without throwing when there is no grid or no tile at those coordinates.
    /// </summary>
    public static bool GetTile(Vector2 coordinates, out Tile tile) {
		if (Instance == null) {
			tile = null;
			return false;
		}
        return Instance.tiles.TryGetValue(coordinates, out tile);
    }

    /// <summary>
    /// Method to reset the tile dictionary and its list
    /// </summary>
    public static void SetUpTileDictionary()
    {
        Instance.tiles.Clear();
        Instance.tileList.Clear();
        // Includes inactive tiles. Two tiles with the same coordinates make Add throw.
        Tile[] tilesInGrid = Instance.GetComponentsInChildren<Tile>(true);
        foreach (Tile tileInGrid in tilesInGrid)
        {
            // Vector2 keys match exactly, so tile coordinates must be whole numbers to line up
            // with the integer keys used for neighbours.
            Instance.tiles.Add(tileInGrid.Coordinates, tileInGrid);
            Instance.tileList.Add(tileInGrid);
        }
        SetUpNeighbours();
    }

    /// <summary>
    /// Method to reset every tile neighbour list
    /// </summary>
    private static void SetUpNeighbours()
    {
        // Links each tile to up to four orthogonal neighbours, in the order +x, -x, +y, -y.
        // Missing tiles and tiles outside size are skipped.
        for (int x = 0; x < Instance.size.x; x++)
        {
            for (int y = 0; y < Instance.size.y; y++)
            {
                Vector2 current_key = new Vector2(x, y);
                Tile tile;
                if (Instance.tiles.TryGetValue(current_key, out tile))
                {
                    // Cleared first so repeated setup does not duplicate neighbours.
                    tile.neighbours.Clear();
                    Tile neighbour;
                    if (current_key.x + 1 < Instance.size.x)
                    {
                        if (Instance.tiles.TryGetValue(new Vector2(current_key.x + 1, current_key.y), out neighbour))
                            tile.neighbours.Add(neighbour);
                    }
                    if (current_key.x - 1 >= 0)
                    {
                        if (Instance.tiles.TryGetValue(new Vector2(current_key.x - 1, current_key.y), out neighbour))
                            tile.neighbours.Add(neighbour);
                    }
                    if (current_key.y + 1 < Instance.size.y)
                    {
                        if (Instance.tiles.TryGetValue(new Vector2(current_key.x, current_key.y + 1), out neighbour))
                            tile.neighbours.Add(neighbour);
                    }
                    if (current_key.y - 1 >= 0)
                    {
                        if (Instance.tiles.TryGetValue(new Vector2(current_key.x, current_key.y - 1), out neighbour))
                            tile.neighbours.Add(neighbour);
                    }

                }

            }
        }
    }
}
