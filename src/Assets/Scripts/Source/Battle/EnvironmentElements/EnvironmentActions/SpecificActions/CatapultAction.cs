/*
 * Hazard that counts down turns, marks the tile of a random player unit, then drops a morning star
 * on it after the player's turn. OnBeforePlayerTurn decrements nextAction and, when it reaches 1,
 * picks and highlights the target. OnExecuteAfterPlayerTurn fires only at that value: it resets
 * the counter, animates the fall, and either damages the occupant or fills the empty tile with a
 * morning-star unit. Both coroutines share targetTile, so the warning has to run before the
 * strike.
 */
using System.Collections;
using UnityEngine;

public class CatapultAction : EnvironmentAction
{
    [SerializeField] private int damage = 10;
    [SerializeField] private int turnsToAction = 3;
    private Tile targetTile;

    /// <summary>
    /// Countdown shared by both hooks. With turnsToAction 3, the first before-turn goes 3→2 and
    /// does nothing, and the second goes 2→1 and marks the target. After that turn it fires and
    /// resets to 3, so strikes come every second turn.
    /// </summary>
    [SerializeField] private int nextAction;

    [SerializeField] private AudioClip landClip;
    [SerializeField] private AudioClip launchClip;
    [SerializeField] private Unit morningStarUnit;

    [SerializeField] private GameObject morningStar;
    [SerializeField] private GameObject morningStarHit;
    private GameObject spawnIndicator;

    public override string LocalizedDescription => base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(damage, DCColors.mightColorTag));

    private void Awake()
    {
        nextAction = turnsToAction;

        // The serialized fields hold prefabs. Each is replaced here by a scene instance that is
        // reused for every strike.
        morningStar = Instantiate(morningStar);
        morningStarHit = Instantiate(morningStarHit);

        morningStar.SetActive(false);
        morningStarHit.SetActive(false);

    }

    protected override void Start()
    {
        base.Start();

        // Parked at height 1000 and hidden. OnBeforePlayerTurn moves it onto the chosen tile.
        spawnIndicator = GridHighlighter.Instance.CreateSkillTile(new Vector3(0, 1000, 0));
        spawnIndicator.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (spawnIndicator)
        {
            Destroy(spawnIndicator);
        }
    }

    public override IEnumerator OnBeforePlayerTurn()
    {
        nextAction--;

        if (nextAction == 1)
        {
            targetTile = BattleManager.Instance.playerUnits.GetRandom().CurrentTile;

            CameraController.Instance.WorldLookAt(targetTile.LookPosition);

            yield return YieldReturns.halfSecond;

            spawnIndicator.SetActive(true);

            spawnIndicator.transform.position = targetTile.transform.position;

            // Links the tile to this hazard until the impact below sets it back to null.
            targetTile.environmentAction = this;

            AudioManager.PlayClip(launchClip);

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

        // Starts 100 units above the tile, so at 100 units per second the drop takes about one
        // second. MoveTowards lands exactly on the target, which lets the loop's equality test
        // end.
        morningStar.transform.position = targetTile.transform.position + Vector3.up * 100;
        morningStar.SetActive(true);
        morningStarHit.SetActive(false);

        CameraController.Instance.WorldLookAt(targetTile.LookPosition);
        AudioManager.PlayClip(landClip);

        yield return YieldReturns.oneSecond;

        while (morningStar.transform.position != targetTile.transform.position)
        {
            morningStar.transform.Rotate(0, 0, 180 * Time.deltaTime, Space.Self);
            morningStar.transform.position = Vector3.MoveTowards(morningStar.transform.position, targetTile.transform.position, 100 * Time.deltaTime);

            yield return null;
        }

        targetTile.environmentAction = null;
        spawnIndicator.SetActive(false);

        morningStarHit.transform.position = targetTile.transform.position;
        morningStar.SetActive(false);
        morningStarHit.SetActive(true);

        if (targetTile.unit)
        {
            DamageManager.SimpleDamageUnit(damage, targetTile.unit, true);

            CheckForObjectiveCompletion(targetTile.unit);
        }
        else
        {
            Unit morningStarRock = UnitFactory.CreateUnit(morningStarUnit);
            morningStarRock.SetOnTile(targetTile);
            battleManager.AddUnit(morningStarRock);
        }


        yield return YieldReturns.secondAndHalf;
    }
}
