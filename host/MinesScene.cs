// SCN_Mines and its node battle scene as the editor's scene files hold them (host; no Unity counterpart). The mines
// are a dungeon: a node map of its own (MapController with DungeonNodes, Locations under Mines/, Mines/MapInfo) that
// the player enters on its exit node; the battle node's scene holds the LeaveSceneSettings and the LeaveButton. The
// boss node (the Warmachine battle) opens when the node battle is won; the rune puzzle's altar stands on the map.
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        public const string MinesScene = "SCN_Mines";
        public const string MinesBattleScene = "SCN_MinesBattle";

        static void MinesBuilder()
        {
            GameObject map = Go("Mines");
            Add<CameraSettings>(Go("CameraSettings", map.transform), "boundsRect", new Rect { x = -20f, y = -12f, width = 40f, height = 24f });
            Transform player = Go("PlayerMarker", map.transform).transform;
            DungeonNode exit = MinesNode("MinesExitNode", map.transform, "Exit", DungeonNode.DungeonNodeType.Exit, new Vector3(0f, 0f, 0f));
            DungeonNode battle = MinesNode("MinesBattleNode", map.transform, "Battle", DungeonNode.DungeonNodeType.Battle, new Vector3(3f, 1f, 0f));
            DungeonNode treasure = MinesNode("MinesTreasureNode", map.transform, "Treasure", DungeonNode.DungeonNodeType.Treasure, new Vector3(3f, -1f, 0f));
            DungeonNode boss = MinesNode("MinesBossNode", map.transform, "Boss", DungeonNode.DungeonNodeType.Boss, new Vector3(6f, 1f, 0f));
            treasure.autoClear = true;
            boss.showAsQuestionMark = false;
            Link(exit, battle);
            Link(exit, treasure);
            Link(battle, boss);
            var dots = new List<MapDots> { Dots("ExitBattleDots", exit, battle, "Mines/ExitBattle"), Dots("ExitTreasureDots", exit, treasure, "Mines/ExitTreasure"),
                Dots("BattleBossDots", battle, boss, "Mines/BattleBoss") };
            Add<MapController>(map, "mapInfo", Load<MapInfo>("Mines/MapInfo"), "nodes", new List<MapNode> { exit, battle, treasure, boss }, "mapDots", dots,
                "player", player, "mapAudioComponent", Add<MapAudioComponent>(Go("MapAudio", map.transform)));
            RunePuzzle(map.transform);
            Add<LocationSetter>(Go("LocationSetter", map.transform), "location", Load<Location>("Locations/Mines"));
        }

        static DungeonNode MinesNode(string name, Transform parent, string data, DungeonNode.DungeonNodeType type, Vector3 position)
        {
            GameObject go = Go(name, parent);
            go.transform.position = position;
            DungeonNode node = Add<DungeonNode>(go, "location", Load<Location>("Mines/" + data), "type", type);
            Interactive(node, "Mines/" + data + "Node");
            Set(node, "boxCollider2D", go.GetComponent<BoxCollider2D>());
            Set(node, "selectableScaler", go.GetComponent<SelectableScaler>());
            Set(node.GetComponent<SelectableScaler>(), "selectable", null);
            return node;
        }

        // The node battle: a 5 x 4 grid, the mines' leave settings and the Leave button on the scene's canvas.
        static void MinesBattleBuilder()
        {
            GameObject view = Go("CameraSettings");
            view.transform.SetPositionAndRotation(new Vector3(2f, 0f, 1.5f), Quaternion.Euler(30f, 45f, 0f));
            Add<CameraSettings>(view, "cameraType", CameraSettings.CameraType.Isometric, "boundsRect", new Rect { x = -20f, y = -12f, width = 40f, height = 24f });
            BattleGrid(5, 4);
            LeaveSceneSettings leave = Add<LeaveSceneSettings>(Go("LeaveSceneSettings"), "nextLocation", Load<Location>("Locations/Mines"));
            Interactive(leave, "Mines/Leave");
            GameObject button = Ui("LeaveButton", NewCanvas("Canvas"));
            button.AddComponent<UnityEngine.UI.Image>();
            Add<LeaveButton>(button, "text", MakeLocalized("Label", button.transform));
        }
    }
}
