/*
 * Hazard covering a fixed rectangle of grid tiles that flares up as a warning and then bursts,
 * damaging and burning every unit inside. Start resolves the rectangle into targetTiles and one
 * hidden highlight per tile. The turn countdown works like the catapult's. OnBeforePlayerTurn
 * shows the highlights and looping fire when nextAction reaches 1, and OnExecuteAfterPlayerTurn
 * bursts at that value and resets the counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeAction : EnvironmentAction
{
    [SerializeField] private int damage = 10;
    [SerializeField] private int turnsToAction = 3;
    /// <summary>
    /// Width and height in tiles. The default 2×4 gives up to 8 tiles, matching the list capacities
    /// below.
    /// </summary>
    [SerializeField] private Vector2 size = new Vector2(2, 4);
    private List<Tile> targetTiles = new List<Tile>(8);
    private List<GameObject> spawnIndicators = new List<GameObject>(8);

    [SerializeField] private int nextAction;

    /// <summary>
    /// Corner with the highest coordinates; the rectangle extends from here toward lower x and y.
    /// </summary>
    [SerializeField] private Vector2 coordinates;

    [SerializeField] private AudioClip burstClip;
    [SerializeField] private AudioClip flareClip;
    [SerializeField] private GameObject loopParticle;
    [SerializeField] private GameObject burstParticle;

    public override string LocalizedDescription 
    {
        get
        {
            // The 3 shown for [SD0] and the 3-turn Burn applied on burst are separate literals and
            // must be changed together.
            return base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(damage, DCColors.mightColorTag))
                                            .Replace("[SD0]", DCString.Colorize(3, DCColors.whiteTag));
        }
    }

    private void Awake()
    {
        nextAction = turnsToAction;
        loopParticle = Instantiate(loopParticle, transform.position, loopParticle.transform.rotation);
        burstParticle = Instantiate(burstParticle, transform.position, burstParticle.transform.rotation);

        loopParticle.SetActive(false);
        burstParticle.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                // Example: coordinates (5,5) and size (2,4) give x 4–5 and y 2–5. Positions that
                // Grid.GetTile cannot resolve are skipped, so the list may hold fewer than size.x
                // × size.y tiles.
                if (Grid.GetTile(coordinates - new Vector2(x, y), out Tile tile))
                {
                    targetTiles.Add(tile);

                    var gObj = GridHighlighter.Instance.CreateSkillTile(tile.transform.position);
                    gObj.SetActive(false);

                    spawnIndicators.Add(gObj);
                    gObj.transform.position = tile.transform.position;
                }
            }
        }
    }

    private void OnDestroy()
    {
        foreach (var item in spawnIndicators)
        {
            Destroy(item);
        }
    }

    public override IEnumerator OnBeforePlayerTurn()
    {
        nextAction--;

        if (nextAction == 1)
        {
            // Camera framing uses the first tile found, which is the one at coordinates itself
            // when that tile exists.
            CameraController.Instance.WorldLookAt(targetTiles[0].transform.position);

            yield return YieldReturns.halfSecond;

            foreach (var gObj in spawnIndicators)
            {
                gObj.SetActive(true);
            }

            foreach (var item in targetTiles)
            {
                item.environmentAction = this;
            }

            AudioManager.PlayClip(flareClip);

            loopParticle.SetActive(true);

            yield return YieldReturns.twoSeconds;
        }
    }

    public override IEnumerator OnExecuteAfterPlayerTurn()
    {
        if (nextAction > 1)
        {
            yield break;
        }

        nextAction = turnsToAction;

        CameraController.Instance.WorldLookAt(targetTiles[0].transform.position);

        yield return YieldReturns.oneSecond;

        AudioManager.PlayClip(burstClip);

        // After its first activation nothing here deactivates burstParticle, so it is switched off
        // first to make this activation start it again.
        burstParticle.SetActive(false);
        burstParticle.SetActive(true);

        yield return YieldReturns.quarterSecond;

        loopParticle.SetActive(false);
        foreach (var gObj in spawnIndicators)
        {
            gObj.SetActive(false);
        }

        foreach (var item in targetTiles)
        {
            Unit unit = item.unit;

            if (unit)
            {
                DamageManager.SimpleDamageUnit(damage, unit, true);
                DamageManager.TryToAddStatusEffect(unit, StatusEffectType.Burn, 3);
                CheckForObjectiveCompletion(unit);
            }
        }
    }
}
