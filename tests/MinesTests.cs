// The mines: job W3, from the start. host/mines.txt reaches the mines through the forest won by input; to stay
// short the tests take the forest's node on the map, come back by the village's way to the map and run the victory's
// reveal (Map/RevealMines) there.
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class MinesTests : HostTest
{
    // A new game to the world map; the marker walks to the forest (visited), the way back to the map and the reveal
    // stand in for the forest victory; then the mines' node loads SCN_Mines.
    public static void ToMines(CommandRunner runner)
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "click ConfirmButton", "wait 6",
            "click ForestNode", "wait 3" });
        // The exit event runs directly in the forest scene, and the reveal only after the wait has
        // brought the map back, so the mines' node is shown when it is clicked.
        Resources.Load<EventCollection>("Scenes/ExitToMap").Execute();
        runner.Execute("wait 3");
        Resources.Load<EventCollection>("Map/RevealMines").Execute();
        runner.Run(new[] { "wait 6", "click MinesNode", "wait 3" });
        Assert.Equal(GameScenes.MinesScene, SceneManager.GetActiveScene().name);
    }

    static DungeonNode Node(string name) => Engine.Find(name).GetComponent<DungeonNode>();

    static string Icon(string node) => Node(node).iconRenderer.enabled ? Node(node).iconRenderer.sprite.name : "none";

    static Vector3 Marker => Engine.Find("PlayerMarker").transform.position;

    [Fact]
    public void W3_TheNodesShowTheirFlagsAndTheNodeBattleAndTheExitLeave()
    {
        ToMines(runner);
        Assert.Empty(GameManager.States);
        // M4: its load autosaved the slot with the save's place.
        Assert.Contains("\"savedLocationNameKey\": \"LOCATION/MINES\"", System.IO.File.ReadAllText(System.IO.Path.Combine(data, "SaveData_1.data")));
        // The marker starts each mines visit at the origin.
        Assert.Equal(Vector3.zero, Marker);
        Assert.Equal("exitSprite", Icon("MinesExitNode"));
        Assert.Equal("mysterySprite", Icon("MinesBattleNode"));
        Assert.Equal("mysterySprite", Icon("MinesTreasureNode"));
        Assert.Equal("battleSprite", Icon("MinesBossNode"));
        Assert.Equal(Color.red, Node("MinesBossNode").borderRenderer.color);
        // The boss node already shows its battle icon and red border, but it takes no click at the
        // start.
        Assert.Contains("did not respond", Run("click MinesBossNode"));

        Item ether = Resources.Load<Item>("Items/Item_Ether");
        // The gain is measured against the count the save starts with, not against a fixed number.
        int ethers = ether.amountOwned;
        Assert.Contains("\"Ether\"", Screen("click MinesTreasureNode", "wait 2"));
        Assert.Equal(new Vector3(3f, -1f, 0f), Marker);
        Assert.Equal(ethers + 1, ether.amountOwned);
        Assert.True(Resources.Load<Location>("Mines/Treasure").cleared);
        // A cleared treasure gives nothing the second time: the count stays at ethers + 1.
        Assert.DoesNotContain("\"Ether\"", Screen("click closeButton", "click MinesTreasureNode", "wait 2"));
        Assert.Equal(ethers + 1, ether.amountOwned);

        Assert.Contains("text   Label: \"Mines\"", Screen("click MinesBattleNode", "wait 4"));
        Assert.Equal(GameScenes.MinesBattleScene, SceneManager.GetActiveScene().name);
        Assert.Contains(GameState.Battle, GameManager.States);
        Assert.DoesNotContain("StartBattleButton", Screen("click LeaveButton", "wait 3"));
        Assert.Equal(GameScenes.MinesScene, SceneManager.GetActiveScene().name);
        Assert.Empty(GameManager.States);
        // Leaving the battle leaves the marker on the battle node at (3, 1). The treasure's icon
        // is hidden and its node takes no click.
        Assert.Equal(new Vector3(3f, 1f, 0f), Marker);
        Assert.Equal("battleSprite", Icon("MinesBattleNode"));
        Assert.Equal("none", Icon("MinesTreasureNode"));
        Assert.Contains("did not respond", Run("click MinesTreasureNode"));

        runner.Run(new[] { "click MinesExitNode", "wait 4" });
        Assert.Equal(GameScenes.WorldMapScene, SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(8f, 0f, 0f), Marker);
        Assert.True(Resources.Load<Location>("Locations/Mines").visited);
    }

    [Fact]
    public void W3_TheLeaveButtonLeavesOnlyAfterAFullHoldOfThePadsEast()
    {
        ToMines(runner);
        // A 0.5-second hold stays in the battle and a 0.8-second hold leaves it, so the needed
        // hold lies between the two.
        runner.Run(new[] { "click MinesBattleNode", "wait 4", "press gamepadEastButton 0.5", "wait 1" });
        Assert.Equal(GameScenes.MinesBattleScene, SceneManager.GetActiveScene().name);
        runner.Run(new[] { "press gamepadEastButton 0.8", "wait 3" });
        Assert.Equal(GameScenes.MinesScene, SceneManager.GetActiveScene().name);
    }
}
