using System;
using UnityEngine;

namespace LastPrincess.Tutorial
{
    // A tutorial shown by TutorialManager on SystemMessages.ShowTutorial: its pages, one popup each,
    // with a localized title and message; the player goes through them with the continue button.
    [CreateAssetMenu(menuName = "Tutorial/Tutorial Asset")]
    public class TutorialAsset : ScriptableObject
    {
        [Serializable]
        public class Page
        {
            [LocalizationKey]
            public string titleKey;
            [LocalizationKey]
            public string messageKey;
        }

        public Page[] pages = new Page[0];
    }
}
