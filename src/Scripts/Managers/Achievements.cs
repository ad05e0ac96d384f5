/*
 * Counts player progress from achievement messages and unlocks an achievement when a counter
 * reaches its threshold. It also unlocks the master-strategist achievement if the perfect-score
 * flag is still set when CheckForPerfectScore arrives. Counters and the flag are reset when a new
 * game starts or a load begins, then overwritten from SaveData on GameLoaded. CompleteAchievement
 * sends each unlock to the console platform, or to Steamworks and GOG Galaxy when those are
 * initialized.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Galaxy.Api;
using Steamworks;

public class Achievements : MonoBehaviour
{
    public static Achievements Instance;

    /// <summary>
    /// NonSerialized keeps these counters out of Unity serialization, so they hold only what the
    /// handlers and loads set at runtime.
    /// </summary>
    [NonSerialized] public int cogniSpent = 0;
    [NonSerialized] public int locksOpened = 0;
    [NonSerialized] public int enemiesDefeated = 0;
    [NonSerialized] public int teamEnemiesDefeated = 0;
    [NonSerialized] public int obstaclesDestroyed = 0;

    /// <summary>
    /// Starts true and stays true until a CancelPerfectScore message; only a reset or a load sets
    /// it back.
    /// </summary>
    [NonSerialized] public bool hasPerfectScore = true;

    void Awake()
    {
        Instance = this;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.NewGameStarted, ResetAll);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, ResetAll);
        AbstractMessenger<SystemMessages>.AddHandler<SaveData>(SystemMessages.GameLoaded, LoadFromSave);

        AbstractMessenger<AchievementMessages>.AddHandler<AchievementsEnum>(AchievementMessages.CompleteAchievement, CompleteAchievement);
        AbstractMessenger<AchievementMessages>.AddHandler(AchievementMessages.CheckForPerfectScore, CheckForPerfectScore);
        AbstractMessenger<AchievementMessages>.AddHandler(AchievementMessages.CancelPerfectScore, CancelPerfectScore);
        AbstractMessenger<AchievementMessages>.AddHandler(AchievementMessages.LockOpened, LockOpened);
        AbstractMessenger<AchievementMessages>.AddHandler(AchievementMessages.TeamEnemyDefeated, TeamEnemyDefeated);
        AbstractMessenger<AchievementMessages>.AddHandler<int>(AchievementMessages.CogniSpent, CogniSpent);
        AbstractMessenger<AchievementMessages>.AddHandler<int>(AchievementMessages.EnemiesDefeated, EnemiesDefeated);
        AbstractMessenger<AchievementMessages>.AddHandler<int>(AchievementMessages.ObstaclesDestroyed, ObstaclesDestroyed);
    }

    private void CheckForPerfectScore()
    {
        if (hasPerfectScore) CompleteAchievement(AchievementsEnum.ACH_MASTERSTRATEGIST);
    }

    public static void AchievementTest()
    {
        Instance.CompleteAchievement(AchievementsEnum.ACH_PURIFIEDTHEGRAVEYARD);
    }

    private void CancelPerfectScore()
    {
        hasPerfectScore = false;
    }

    private void LockOpened()
    {
        locksOpened++;
        // Uses equality, so the unlock is sent once, on the eighth lock; later locks pass 8
        // without calling it.
        if (locksOpened == 8) CompleteAchievement(AchievementsEnum.ACH_LOCKSMITH);
    }

    private void EnemiesDefeated(int amount)
    {
        enemiesDefeated += amount;
        // Both checks run on every call, so once past 100 (or 200) each further batch requests the
        // unlock again. A single batch that jumps from 90 to 210 triggers both.
        if (enemiesDefeated >= 100) CompleteAchievement(AchievementsEnum.ACH_KILLCOUNT);
        if (enemiesDefeated >= 200) CompleteAchievement(AchievementsEnum.ACH_AVENGER);
    }

    private void TeamEnemyDefeated()
    {
        teamEnemiesDefeated++;
        // Strictly greater: the 31st team enemy is the first to unlock it.
        if (teamEnemiesDefeated > 30) CompleteAchievement(AchievementsEnum.ACH_TEAMKILLCOUNT);
    }

    private void ObstaclesDestroyed(int amount)
    {
        obstaclesDestroyed += amount;
        if (obstaclesDestroyed >= 50) CompleteAchievement(AchievementsEnum.ACH_OBSTACLEKILLCOUNT);
    }

    private void CogniSpent(int amount)
    {
        cogniSpent += amount;
        // Strictly greater than 10000, so spending exactly 10000 is not enough.
        if (cogniSpent > 10000) CompleteAchievement(AchievementsEnum.ACH_COGNIISPOWER);
    }

    private void CompleteAchievement(AchievementsEnum achievement)
    {
        // Consoles
        if(pan.PlatformManager.IsConsole())
        {
            pan.PlatformManager.UnlockAchievement(((int)achievement).ToString(), 100f);
            return;
        }

        // Steam
        if (SteamManager.Initialized)
        {
            // Steam and Galaxy use the enum's name as the id. Stats are stored only when
            // SetAchievement reports success.
            if (SteamUserStats.SetAchievement(achievement.ToString()))
            {
                Debug.Log("Set Achievement Successful with Steamworks");
                SteamUserStats.StoreStats();
            }
            else
            {
                Debug.Log("Failed to set achivement");
            }
        }

        // GOG Galaxy
        if (GalaxyManager.Initialized)
        {
            try
            {
                GalaxyInstance.Stats().SetAchievement(achievement.ToString());
                GalaxyInstance.Stats().StoreStatsAndAchievements();
            }
            catch (GalaxyInstance.Error e)
            {
                // A Galaxy error is logged as a warning and not rethrown, so a failed unlock does
                // not interrupt the caller.
                Debug.LogWarning("Achievement " + achievement.ToString() + " could not be unlocked for reason: " + e);
            }
            return;
        }
    }

    private void ResetAll()
    {
        cogniSpent = 0;

        locksOpened = 0;
        enemiesDefeated = 0;
        teamEnemiesDefeated = 0;
        obstaclesDestroyed = 0;

        hasPerfectScore = true;
    }

    private void LoadFromSave(SaveData saveData)
    {
        // Replaces every counter and the flag with the saved values.
        cogniSpent = saveData.cogniSpent;

        locksOpened = saveData.locksOpened;
        enemiesDefeated = saveData.enemiesDefeated;
        teamEnemiesDefeated = saveData.teamEnemiesDefeated;
        obstaclesDestroyed = saveData.obstaclesDestroyed;

        hasPerfectScore = saveData.hasPerfectScore;
    }

    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.NewGameStarted, ResetAll);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, ResetAll);
        AbstractMessenger<SystemMessages>.RemoveHandler<SaveData>(SystemMessages.GameLoaded, LoadFromSave);

        AbstractMessenger<AchievementMessages>.RemoveHandler<AchievementsEnum>(AchievementMessages.CompleteAchievement, CompleteAchievement);
        AbstractMessenger<AchievementMessages>.RemoveHandler(AchievementMessages.CheckForPerfectScore, CheckForPerfectScore);
        AbstractMessenger<AchievementMessages>.RemoveHandler(AchievementMessages.CancelPerfectScore, CancelPerfectScore);
        AbstractMessenger<AchievementMessages>.RemoveHandler(AchievementMessages.LockOpened, LockOpened);
        AbstractMessenger<AchievementMessages>.RemoveHandler(AchievementMessages.TeamEnemyDefeated, TeamEnemyDefeated);
        AbstractMessenger<AchievementMessages>.RemoveHandler<int>(AchievementMessages.CogniSpent, CogniSpent);
        AbstractMessenger<AchievementMessages>.RemoveHandler<int>(AchievementMessages.EnemiesDefeated, EnemiesDefeated);
        AbstractMessenger<AchievementMessages>.RemoveHandler<int>(AchievementMessages.ObstaclesDestroyed, ObstaclesDestroyed);
    }
}
