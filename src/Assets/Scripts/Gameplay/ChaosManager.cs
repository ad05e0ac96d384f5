/*
 * Counts the player's chaos and order choices, grants achievements at set totals, and turns the
 * difference between the two into a named level shown through localization keys. AddChaos and
 * AddOrder change the counters. WillChangeLabel compares the new level with the stored one, and
 * GetChaosLevelNameKey recomputes the matching key from the same thresholds. A WillLoadGame
 * message resets everything to neutral.
 */
using UnityEngine;
using UnityEngine.Assertions;
using TMPro;

public class ChaosManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static ChaosManager Instance;

    public int chaosValue = 0;
    public int orderValue = 0;

    private int currentLevel = 0;

    [SerializeField]
    GameObject debugObject;

    [SerializeField]
    TextMeshProUGUI debugLabel;

    /// <summary>
    /// Order is taken as an absolute value because AddOrder only ever adds positive amounts.
    /// </summary>
    public int ChoicesMade { get { return chaosValue + Mathf.Abs(orderValue); } }

    public int ChaosDifference { get { return (chaosValue - orderValue); } }

    void Awake()
    {
        Instance = this;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);

        if (debugObject)
        {
            debugObject.SetActive(Debug.isDebugBuild);
        }
    }

    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    /// <summary>
    /// Achievements fire only when the total lands exactly on 2, 6 or 9. A jump from 1 to 3 never
    /// grants the level-one achievement, and a negative amount can lower the total and reach a
    /// threshold again.
    /// </summary>
    public void AddChaos(int amount)
    {
        chaosValue += amount;

        switch (chaosValue)
        {
            case 2:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_CHAOSLEVELONE);
                break;
            case 6:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_CHAOSLEVELTWO);
                break;
            case 9:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_CHAOSLEVELTHREE);
                break;
            default:
                break;
        }

        if (debugLabel) { debugLabel.text = $"Chaos: {chaosValue}\nOrder: {orderValue}\nLabel: {GetChaosLevelNameKey().Localized()}"; }
    }

    public void AddOrder(int amount)
    {
        // The absolute value means a negative amount still increases order.
        orderValue += Mathf.Abs(amount);

        switch (orderValue)
        {
            case 2:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_ORDERLEVELONE);
                break;
            case 6:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_ORDERLEVELTWO);
                break;
            case 9:
                AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_ORDERLEVELTHREE);
                break;
            default:
                break;
        }

        if (debugLabel) { debugLabel.text = $"Chaos: {chaosValue}\nOrder: {orderValue}\nLabel: {GetChaosLevelNameKey().Localized()}"; }
    }

    // Whether we have enough choices made to change the chaos level named.
    public bool WillChangeLabel()
    {
        // Updates currentLevel as a side effect, so a second call without a new choice returns
        // false. Levels run from -3 to 3. For example, a difference of 7 gives 2 and -4 gives -1.
        int oldLevel = currentLevel;

        // At exactly three choices only the sign counts: chaos 2 and order 1 give a difference of
        // 1, which is level 1 here, whereas the general rule would give 0. A difference of 0 is
        // not possible with three choices.
        if (ChoicesMade == 3)
        {
            currentLevel = ((ChaosDifference > 0) ? 1 : -1);
            return !(oldLevel == currentLevel);
        }

        if (ChaosDifference >= 9)
        {
            currentLevel = 3;
        }
        else if (ChaosDifference <= -9)
        {
            currentLevel = -3;
        }
        else if (ChaosDifference >= 6)
        {
            currentLevel = 2;
        }
        else if (ChaosDifference <= -6)
        {
            currentLevel = -2;
        }
        else if (ChaosDifference >= 2)
        {
            currentLevel = 1;
        }
        else if (ChaosDifference <= -2)
        {
            currentLevel = -1;
        }
        else
        {
            currentLevel = 0;
        }

        return !(oldLevel == currentLevel);
    }

    /// <summary>
    /// Does not read currentLevel; it uses the same thresholds as WillChangeLabel, mapping levels
    /// ±3, ±2 and ±1 to the suffixes 2, 1 and 0, and level 0 to the neutral key.
    /// </summary>
    public string GetChaosLevelNameKey()
    {
        if (ChoicesMade == 3)
        {
            return ((ChaosDifference > 0) ? "UI/CHAOS0" : "UI/ORDER0");
        }

        if (ChaosDifference >= 9)
        {
            return "UI/CHAOS2";
        }

        if (ChaosDifference <= -9)
        {
            return "UI/ORDER2";
        }

        if (ChaosDifference >= 6)
        {
            return "UI/CHAOS1";
        }

        if (ChaosDifference <= -6)
        {
            return "UI/ORDER1";
        }

        if (ChaosDifference >= 2)
        {
            return "UI/CHAOS0";
        }

        if (ChaosDifference <= -2)
        {
            return "UI/ORDER0";
        }

        return "UI/CHAOSSTATUS/NEUTRAL";
    }

    void OnWillLoadGame()
    {
        chaosValue = 0;
        orderValue = 0;
        currentLevel = 0;

        if (debugLabel) { debugLabel.text = $"Chaos: {chaosValue}\nOrder: {orderValue}\nLabel: {GetChaosLevelNameKey().Localized()}"; }
    }
}
