/*
 * Resolves layer indices, a sorting layer ID and single-bit layer masks by name once, when the
 * class is first used; the camera rig uses TileMask and DefaultMask.
 */
using UnityEngine;

public static class Layers
{
    public static int CollisionLayerInt = 31;
    public static int TileLayer = LayerMask.NameToLayer("Tile");
    public static int UnitLayer = LayerMask.NameToLayer("Unit");
    public static int TileSortingLayer = SortingLayer.NameToID("Tiles");

    public static int TileMask = 1 << LayerMask.NameToLayer("Tile");
    public static int UnitMask = 1 << LayerMask.NameToLayer("Unit");
    public static int DefaultMask = 1 << LayerMask.NameToLayer("Default");
}
