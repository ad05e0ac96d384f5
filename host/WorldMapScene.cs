// SCN_WorldMap and SCN_Village as the editor's scene files hold them (host; no Unity counterpart).
// The map: MapController with its player marker, a MapNode per location (Locations/*), MapDots per connection
// (Map/*). The village: an exploration scene with its location setter and an exit back to the map.
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        public const string VillageScene = "SCN_Village";

        /// <summary>
        /// Three nodes lie on the x axis, each linked to the next in both directions. Each link
        /// gets a MapDots row, and the controller is handed the nodes, the dots and the player
        /// marker.
        /// </summary>
        static void WorldMapBuilder()
        {
            GameObject map = Go("Map");
            // Bounds run from x -20 to 20 and y -12 to 12, a 40 by 24 area centred on the origin.
            Add<CameraSettings>(Go("CameraSettings", map.transform), "boundsRect", new Rect { x = -20f, y = -12f, width = 40f, height = 24f });
            Transform player = Go("PlayerMarker", map.transform).transform;
            // Nodes sit 4 apart: village at x 0, forest at 4, mines at 8.
            MapNode village = Node("VillageNode", map.transform, "Locations/Village", "Map/VillageNode", 0f);
            MapNode forest = Node("ForestNode", map.transform, "Locations/Forest", "Map/ForestNode", 4f);
            MapNode mines = Node("MinesNode", map.transform, "Locations/Mines", "Map/MinesNode", 8f);
            // Each pair is linked once; Link adds both directions itself.
            Link(village, forest);
            Link(forest, mines);
            var dots = new List<MapDots> { Dots("VillageForestDots", village, forest, "Map/VillageForest"), Dots("ForestMinesDots", forest, mines, "Map/ForestMines") };
            Add<MapController>(map, "mapInfo", Load<MapInfo>("Map/WorldMapInfo"), "nodes", new List<MapNode> { village, forest, mines }, "mapDots", dots,
                "player", player, "mapAudioComponent", Add<MapAudioComponent>(Go("MapAudio", map.transform)));
            // playFromStart is left at its default of false, unlike the village's theme.
            Music(map.transform, "Audio/Music_WorldMap");
        }

        static MapNode Node(string name, Transform parent, string location, string events, float x)
        {
            GameObject go = Go(name, parent);
            go.transform.position = new Vector3(x, 0f, 0f);
            MapNode node = Add<MapNode>(go, "location", Load<Location>(location));
            // A MapNode is passed as an Interactable, so it gets its default reaction and an empty
            // reaction collection like the world's objects.
            Interactive(node, events);
            // These fields take components already on the object rather than adding any;
            // GetComponent returns null for one that is missing, and that null is what gets set.
            Set(node, "boxCollider2D", go.GetComponent<BoxCollider2D>());
            Set(node, "selectableScaler", go.GetComponent<SelectableScaler>());
            Set(node.GetComponent<SelectableScaler>(), "selectable", null);
            return node;
        }

        // An Interactable's events as the editor holds them: its default reaction and an empty reaction collection.
        static void Interactive(Interactable interactable, string events, ReactionCollection reactions = null)
        {
            Set(interactable, "defaultReaction", Load<EventCollection>(events));
            // With no collection given, a new empty ReactionCollection is created, so no two
            // interactables share one.
            Set(interactable, "reactionCollection", reactions ?? ScriptableObject.CreateInstance<ReactionCollection>());
        }

        static void Link(MapNode a, MapNode b)
        {
            a.neighbours.Add(b);
            b.neighbours.Add(a);
        }

        static MapDots Dots(string name, MapNode a, MapNode b, string connection)
        {
            // The dots sit beside the nodes under their parent, the map.
            GameObject go = Go(name, a.transform.parent);
            var dots = new List<Transform>();
            for (int i = 1; i <= 3; i++)
            {
                Transform dot = Go("Dot" + i, go.transform).transform;
                // Dots fall at a quarter, a half and three quarters of the way; from the village
                // (x 0) to the forest (x 4) that puts them at x 1, 2 and 3.
                dot.position = Vector3.Lerp(a.transform.position, b.transform.position, i / 4f);
                dots.Add(dot);
            }
            return Add<MapDots>(go, "nodeA", a, "nodeB", b, "dots", dots, "mapConnection", Load<MapConnection>(connection));
        }

        static void VillageBuilder()
        {
            GameObject village = Go("Village");
            Add<CameraSettings>(Go("CameraSettings", village.transform), "cameraType", CameraSettings.CameraType.SideView);
            // isNodeLocation is set, since the village is also a map node (Locations/Village).
            Add<LocationSetter>(Go("LocationSetter", village.transform), "location", Load<Location>("Locations/Village"), "isNodeLocation", true);
            GameObject exit = Go("ExitToMap", village.transform);
            exit.AddComponent<BoxCollider2D>();
            Interactive(exit.AddComponent<Interactable>(), "Scenes/ExitToMap");
            // StoryInVillage and ItemsInVillage must run before GuidesInVillage, which looks up
            // the Crafter and Scribe interactables by name and throws if either is missing.
            StoryInVillage(village.transform);
            PuzzlesInVillage(village.transform);
            ItemsInVillage(village.transform);
            ActionsInVillage(village.transform);
            GuidesInVillage(village.transform);
            EndingInVillage(village.transform);
            PartyInVillage(village.transform);
            SoundInVillage(village.transform);
        }
    }
}
