/*
 * Hazard armed from outside through PrepareFall with a list of tiles, then dropping a rock on each
 * of them at the next OnExecuteAfterPlayerTurn. PrepareFall marks the tiles and shows pooled
 * highlights. The execute coroutine animates falling effects, then damages and stuns occupants or
 * places rock units on empty tiles. Finally it clears the markers, hides the highlights and
 * disarms. OnBeforePlayerTurn does nothing, so there is no countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockFallAction : EnvironmentAction
{
    [SerializeField] private int damage = 10;
    [SerializeField] private float fallSpeed = 25f;
    [SerializeField] private float spawnHeight = 15f;
    /// <summary>
    /// Pool of highlight objects reused across falls. PrepareFall grows it when given more tiles
    /// than it holds, and OnDestroy destroys every entry.
    /// </summary>
    [SerializeField] private List<GameObject> spawnIndicators = new List<GameObject>();
    private List<Tile> targetTiles = new List<Tile>();

    /// <summary>
    /// Set by PrepareFall and cleared when the fall begins, so one preparation produces one fall.
    /// </summary>
    private bool willFall;
    [SerializeField] private Unit rockFallUnit0;
    [SerializeField] private Unit rockFallUnit1;

    [SerializeField] private GameObject rockFallEffect0;
    [SerializeField] private GameObject rockFallEffect1;
    [SerializeField] private GameObject rockFallCeilingEffect;
    [SerializeField] private GameObject rockFallImpactEffect;

    public override string LocalizedDescription => base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(damage, DCColors.mightColorTag))
                                                                             .Replace("[SD0]", DCString.Colorize(1, DCColors.whiteTag));

    protected override void Start()
    {
        base.Start();
    }

    public void PrepareFall(List<Tile> tiles)
    {
        targetTiles.Clear();
        targetTiles.AddRange(tiles);

        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            // Example: with a pool of 2 and 3 tiles, one new highlight is created for index 2.
            // Pooled objects beyond the tile count are left as they were.
            if (i >= spawnIndicators.Count)
            {
                var newGameObj = GridHighlighter.Instance.CreateSkillTile(new Vector3(0, 1000, 0));
                spawnIndicators.Add(newGameObj);
            }

            var gObj = spawnIndicators[i];

            tile.environmentAction = this;

            gObj.transform.position = tile.transform.position;
            gObj.SetActive(true);
        }

        willFall = true;

        Debug.Log("Preparing Rock Fall.");
    }

    public override IEnumerator OnBeforePlayerTurn()
    {
        yield break;
    }

    public override IEnumerator OnExecuteAfterPlayerTurn()
    {
        if (!willFall)
        {
            yield break;
        }

        willFall = false;

        CameraController.Instance.WorldLookAt(GetMidPoint());

        yield return YieldReturns.oneSecond;

        List<GameObject> fallingObjects = new List<GameObject>(targetTiles.Count);

        for (int i = 0; i < targetTiles.Count; i++)
        {
            Vector3 initialPosition = targetTiles[i].transform.position + new Vector3(0.0f, spawnHeight);
            // Every falling object takes rockFallEffect1's rotation, whichever prefab is spawned.
            Quaternion initialRotation = rockFallEffect1.transform.rotation;

            Destroy(Instantiate(rockFallCeilingEffect, initialPosition - Vector3.up, rockFallCeilingEffect.transform.rotation), 3);
            // Even indices use variant 0 and odd ones variant 1. The rock unit placed on an empty
            // tile below follows the same parity.
            fallingObjects.Add(Instantiate(i % 2 == 0 ? rockFallEffect0 : rockFallEffect1, initialPosition, initialRotation));
        }

        // Guards the fallingObjects[0] read in the loop when no tiles were prepared. The loop
        // itself exits only through the break.
        bool shouldCheck = fallingObjects.Count > 0;      

        while (shouldCheck)
        {
            for (int i = 0; i < fallingObjects.Count; i++)
            {
                fallingObjects[i].transform.Translate(0, -fallSpeed * Time.deltaTime, 0, Space.World);
            }

            // Only the first object is tested: the fall stops once its next step would reach y 0.1
            // or lower. With spawnHeight 15 above a tile at y 0 and fallSpeed 25, that takes about
            // 0.6 seconds.
            if (fallingObjects[0].transform.position.y - fallSpeed * Time.deltaTime <= 0.1f)
            {
                break;
            }

            yield return null;
        }

        for (int i = 0; i < fallingObjects.Count; i++)
        {
            // The sprite is hidden at once and the object destroyed two seconds later.
            fallingObjects[i].GetComponent<SpriteRenderer>().enabled = false;
            Destroy(fallingObjects[i], 2);

            Unit unitOnTile = targetTiles[i].unit;

            if (unitOnTile)
            {
                DamageManager.SimpleDamageUnit(damage, unitOnTile, false);
                // The 1-turn stun matches the literal 1 shown for [SD0] in the description.
                DamageManager.TryToAddStatusEffect(unitOnTile, StatusEffectType.Stun, 1);
                CheckForObjectiveCompletion(unitOnTile);
            }
            else
            {
                Unit instantiatedRock = UnitFactory.CreateUnit(i % 2 == 0 ? rockFallUnit0 : rockFallUnit1);
                instantiatedRock.SetOnTile(targetTiles[i]);
                battleManager.AddUnit(instantiatedRock);
            }

            Instantiate(rockFallImpactEffect, targetTiles[i].transform.position, rockFallImpactEffect.transform.rotation);
        }

        for (int i = 0; i < targetTiles.Count; i++)
        {
            targetTiles[i].environmentAction = null;
        }

        for (int i = 0; i < spawnIndicators.Count; i++)
        {
            spawnIndicators[i].SetActive(false);
        }

        targetTiles.Clear();

        yield return YieldReturns.secondAndHalf;
    }

    private Vector3 GetMidPoint()
    {
        Vector3 midPoint = Vector3.zero;

        for (int i = 0; i < targetTiles.Count; i++)
        {
            midPoint += targetTiles[i].transform.position;
        }

        return midPoint / targetTiles.Count;
    }

    private void OnDestroy()
    {
        foreach (var item in spawnIndicators)
        {
            Destroy(item);
        }
    }
}
