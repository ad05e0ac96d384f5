/*
 * Runs a cinematic from scene load to end. OpenCinematic loads the scene and prepares it,
 * optionally with the battle's obstacles and effects, then spawns actors and can place the camera.
 * After that it starts either at once or after pre-start events. Acts play one after another.
 * Within an act, all tracks run as parallel coroutines, and each track performs its actions in
 * order. The act ends when a shared counter reaches zero. Actors are kept in a list keyed by spawn
 * hash, which actions query, and the list is cleared on end, interrupt or game load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinematicManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awoken manager is the one actions reach.
    /// </summary>
    private static CinematicManager instance = null;
    public static CinematicManager Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    /// <summary>
    /// Becomes true in PrepareCinematic, before StartCinematic, and false again on end, interrupt
    /// or game load.
    /// </summary>
    private bool isInCinematic = false; //Keep track if in cutscene
    public bool IsInCinematic
    {
        get { return isInCinematic; }
    }

    /// <summary>
    /// Replaced on each OpenCinematic and set to null on game load.
    /// </summary>
    [SerializeField] private Cinematic cinematic = null;

    /// <summary>
    /// Searched linearly by hash; if two spawns share a hash, lookups return the first one added.
    /// </summary>
    private List<Actor> actors = new List<Actor>();

    /// <summary>
    /// Index of the act now playing; StartCinematic sets it to -1 so the first PlayNextAct moves it
    /// to 0.
    /// </summary>
    private int actIndex = 0;

    #region Start and End

    private void Awake()
    {
        Instance = this;
        // Paired with the removal in OnDestroy so the messenger keeps no handler for a destroyed
        // manager.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    public void OpenCinematic(Cinematic cinematic)
    {
        this.cinematic = cinematic;

        // PrepareCinematic and the completion callback are handed to the scene controller. If
        // pre-start events exist, StartCinematic is not called here and must be called from
        // elsewhere, for example by those events.
        SceneController.Instance.FadeAndLoadScene(cinematic.sceneName, PrepareCinematic, () =>
        {
            if (cinematic.PreStartEventCollection.events.Length == 0)
            {
                StartCinematic();
            }
            else
            {
                cinematic.PreStartEventCollection.Execute();
            }
        });
    }

    private void PrepareCinematic()
    {
        // Set during preparation, so IsInCinematic is already true while units spawn.
        isInCinematic = true;

        // The battle is optional; without one, no obstacles or effects are spawned, and units are
        // still placed on the grid if a tile exists.
        if (cinematic.battle != null)
        {
            var battleManager = BattleManager.Instance;
            var battleSetup = BattleManager.Setup;

            battleManager.ActiveBattle = cinematic.battle;

            battleSetup.SpawnObstacleUnits(cinematic.battle);
            battleSetup.SpawnEffects(cinematic.battle);
        }

        SpawnUnits();

        if (cinematic.overrideCameraStart)
        {
            var cameraController = CameraController.Instance;

            // The camera size never drops below 7: a startCameraSize of 5 gives 7, and 9 stays 9.
            cameraController.SetSize(Mathf.Max(7.0f, cinematic.startCameraSize), updateTargetSize: true);

            cameraController.Warp(cinematic.startCameraPosition);
        }

        // Broadcast only after spawns and camera placement are done.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.CinematicPrepared);
    }

    public void StartCinematic()
    {
        // The cinematic game state is added before CinematicStarted is broadcast, so listeners to
        // the start message already see that state.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Cinematic);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.CinematicStarted);

        actIndex = -1;

        // A cinematic with no acts ends at once and still runs its end events.
        if (cinematic.acts.Count == 0)
        {
            EndCinematic();
        }
        else
        {
            PlayNextAct();
        }
    }

    /// <summary>
    /// Advances to the next act and starts it; called from StartCinematic and OnActEnded.
    /// </summary>
    public void PlayNextAct()
    {
        actIndex++;

        StartCoroutine(PlayAct(cinematic.acts[actIndex]));
    }

    /// <summary>
    /// Runs an act's start events, then launches every track at once and polls once per frame until
    /// all have reported completion. With zero tracks the loop is skipped and the act ends before
    /// StartCoroutine returns.
    /// </summary>
    private IEnumerator PlayAct(CinematicAct act)
    {
        act.OnStartEvents?.Execute();

        int tracksRunning = act.tracks.Count;

        for (int i = 0; i < act.tracks.Count; i++)
        {
            // Each lambda captures the same local counter, so every finished track decrements the
            // value that the loop below reads.
            StartCoroutine(PlayTrack(act.tracks[i], () => { tracksRunning--; }));
        }

        while (tracksRunning > 0)
        {
            yield return null;
        }

        OnActEnded(act);
    }

    /// <summary>
    /// Yielding each action's enumerator nests it, so an action starts only after the previous one
    /// finishes. Passing this as the host means coroutines that actions start, such as group moves,
    /// also stop with StopAllCoroutines.
    /// </summary>
    private IEnumerator PlayTrack(CinematicTrack track, System.Action OnTrackFinished)
    {
        for (int i = 0; i < track.actions.Count; i++)
        {
            yield return track.actions[i].Perform(this);
        }

        OnTrackFinished?.Invoke();
    }

    /// <summary>
    /// Runs the act's end events, then either ends or continues. For example, with 3 acts and
    /// actIndex 2, 2 + 1 == 3 ends the cinematic.
    /// </summary>
    public void OnActEnded(CinematicAct act)
    {
        act.OnEndEvents.Execute();

        if (actIndex + 1 == cinematic.acts.Count)
        {
            EndCinematic();
        }
        else
        {
            PlayNextAct();
        }
    }

    /// <summary>
    /// Clears actors, so actor lookups after this return null or default. The game state is removed
    /// and CinematicEnded is broadcast before the cinematic's own end events run.
    /// </summary>
    public void EndCinematic()
    {
        isInCinematic = false;

        actors.Clear();

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Cinematic);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.CinematicEnded);

        if (cinematic.OnEndEventCollection != null)
        {
            cinematic.OnEndEventCollection.Execute();
        }
    }

    /// <summary>
    /// Stops every coroutine hosted here, including nested action coroutines, and runs neither act
    /// end events nor the cinematic's OnEndEventCollection.
    /// </summary>
    public void InterruptCinematic()
    {
        StopAllCoroutines();

        isInCinematic = false;
        actors.Clear();

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Cinematic);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.CinematicEnded);
    }

    #endregion

    #region Actors/Units

    /// <summary>
    /// Creates or fetches one actor per spawn entry and registers it under its spawnHash. Enemy
    /// groups are built in a dictionary keyed by groupIndex that lives only for this call, so units
    /// share a group only within one spawn pass.
    /// </summary>
    private void SpawnUnits()
    {
        var groups = new Dictionary<int, EnemyGroup>(4);

        for (int i = 0; i < cinematic.spawns.Count; ++i)
        {
            CinematicSpawn cinematicSpawn = cinematic.spawns[i];

            switch (cinematicSpawn.spawnType)
            {
                case CinematicSpawn.SpawnType.Unit:
                    {
                        var unit = cinematicSpawn.spawnObject.GetComponent<Unit>();
                        Unit actor;

                        // Player units are taken from the party instead of being created. If
                        // mustBeInParty is set and the unit is absent, the entry is skipped and
                        // its hash is never registered.
                        if (unit.team == Team.Player)
                        {
                            if (cinematicSpawn.mustBeInParty && !PartyManager.Instance.PartyContainsUnit(unit.identifier))
                            {
                                continue;
                            }

                            actor = PartyManager.Instance.GetUnit(unit.identifier);
                        }
                        else
                        {
                            actor = UnitFactory.CreateUnit(unit);
                        }

                        // With a grid and a valid tile, the unit joins the battle and sits on that
                        // tile. Otherwise it is only moved to the world position and is not added
                        // to the battle.
                        if (Grid.Instance && Grid.GetTile(cinematicSpawn.coordinates, out Tile spawnTile))
                        {
                            BattleManager.Instance.AddUnit(actor);

                            actor.SetOnTile(spawnTile);
                        }
                        else
                        {
                            actor.transform.position = cinematicSpawn.coordinates.CoordinatesToWorldPosition();
                        }

                        if (cinematicSpawn.isFromBattle)
                        {
                            // Matches the battle's unit spawn by spawnHash, so the cinematic spawn
                            // must share that hash for start effects to apply.
                            var unitSpawn = cinematic.battle.unitSpawns.Find(s => s.spawnHash == cinematicSpawn.spawnHash);

                            if (unitSpawn != null)
                            {
                                foreach (var effect in unitSpawn.startEffects)
                                {
                                    DamageManager.AddEffect(actor, new StatusEffect(effect.type, effect.duration, effect.permanent));
                                }
                            }

                            if (cinematicSpawn.groupIndex > 0)
                            {
                                // Grouped units start Unaware for 2 turns if the battle uses
                                // shortUnaware, otherwise for 3.
                                DamageManager.AddEffect(actor, new StatusEffect(StatusEffectType.Unaware, cinematic.battle.shortUnaware ? 2 : 3, permanent: false));

                                EnemyGroup enemyGroup;

                                // The first unit with a given groupIndex creates the group, and
                                // later ones join it.
                                if (groups.TryGetValue(cinematicSpawn.groupIndex, out enemyGroup))
                                {
                                    enemyGroup.AddUnit(actor);
                                }
                                else
                                {
                                    enemyGroup = new EnemyGroup();
                                    enemyGroup.AddUnit(actor);

                                    groups.Add(cinematicSpawn.groupIndex, enemyGroup);
                                }
                            }
                        }

                        // Active state is applied after placement and effects, so inactive units
                        // are still on their tiles and in the battle.
                        actor.gameObject.SetActive(cinematicSpawn.startActive);

                        actor.Motor.UpdateStandingStyle(cinematicSpawn.movementStyle);
                        actor.LookInDirection(cinematicSpawn.lookDirection);

                        // Registered even when inactive, so later actions can find and activate
                        // it.
                        actors.Add(new Actor(cinematicSpawn.spawnHash, actor.gameObject));
                    }
                    break;

                case CinematicSpawn.SpawnType.Object:
                    {
                        var newGO = Instantiate(cinematicSpawn.spawnObject);
                        newGO.transform.position = cinematicSpawn.coordinates.CoordinatesToWorldPosition() + cinematicSpawn.offset;

                        if (!cinematicSpawn.useObjectRotation)
                        {
                            // The object's own rotation is replaced only when useObjectRotation is
                            // false, choosing the right or left rotation from facingRight.
                            newGO.transform.rotation = cinematicSpawn.facingRight ? DCVariables.RightRotation : DCVariables.LeftRotation;
                        }

                        actors.Add(new Actor(cinematicSpawn.spawnHash, newGO));

                        // Deactivated after registration, so it stays findable by hash.
                        if (!cinematicSpawn.startActive)
                            newGO.SetActive(false);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Logs an error and returns null when no actor has the hash.
    /// </summary>
    public GameObject GetActor(int actorHash)
    {
        var actor = actors.Find(a => a.hash == actorHash);

        if (actor == null)
        {
            Debug.LogError("Unit Hash not found!");

            return null;
        }

        return actor.gameObject;
    }

    /// <summary>
    /// Unlike GetActor, this fails silently with default(T), which is null for component types;
    /// callers must check it.
    /// </summary>
    public T GetActorComponent<T>(int actorHash)
    {
        var actor = actors.Find(a => a.hash == actorHash);

        if(actor == null)
        {
            return default(T);
        }

        return actor.gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Searches every Unit in Unit.AllUnits by identifier rather than the registered actors, so it
    /// also finds units this cinematic did not spawn. It logs an error and returns null when none
    /// match.
    /// </summary>
    public Unit GetActor(string unitIdentifier)
    {
        var unit = Unit.AllUnits.Find(u => u.identifier == unitIdentifier);

        if (unit == null)
        {
            Debug.LogError("Could not find Cinematic Unit with Identifier " + unitIdentifier);
        }

        return unit;
    }

    /// <summary>
    /// Pairs a spawn hash with the game object spawned for it.
    /// </summary>
    private class Actor
    {
        public int hash;
        public GameObject gameObject;

        public Actor(int hash, GameObject gameObject)
        {
            this.hash = hash;
            this.gameObject = gameObject;
        }
    }
    #endregion

    /// <summary>
    /// Resets state for a game load without broadcasting CinematicEnded or removing the cinematic
    /// game state.
    /// </summary>
    private void OnWillLoadGame()
    {
        StopAllCoroutines();

        actors.Clear();

        cinematic = null;

        isInCinematic = false;
    }
}
