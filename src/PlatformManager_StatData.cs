/*
 * Serializable counter that unlocks its linked achievement once enough progress has been added.
 */
using UnityEngine;
using UnityEngine.Events;

namespace pan
{
    [System.Serializable]
    public class StatData
    {
        public string id;
        public string steamStatID;
        public string steamAchievementID;
        public int quantityToUnlock = 1000;
        public int currentQuantity = 0;

        public void UpdateStat()
        {
            UpdateStat(1);
        }

        /// <summary>
        /// Adds q to the running total. Every call at or past the threshold asks for the unlock
        /// again; with the default of 1000, a total of 999 plus 1 triggers it.
        /// </summary>
        public void UpdateStat(int q)
        {
            currentQuantity += q;
            if (currentQuantity >= quantityToUnlock)
            {
                PlatformManager.UnlockAchievement(steamAchievementID);
            }
        }
    }

}
