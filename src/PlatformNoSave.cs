using UnityEngine;

namespace pan
{
    //this is an intermediary class, holding platform specific methods,
    // such as achievements, login and others online utilities like voice chat

    public class PlatformNoSave : PlatformBase
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Completes at once. completeCall is invoked without a null check; orders always pass a
        /// non-null one through Init.
        /// </summary>
        public override void WriteSave(string fileName, string m_SaveFormat, System.Action completeCall = null)
        {
            SetupSavingData(fileName, m_SaveFormat);
            saveFiles[fileName].FlagAsSaveSuccessful();
            completeCall();
        }

        internal override void LoadFile(string fileName, System.Action completeCall = null)
        {
            SetupLoadingData(fileName);
            // Loading yields empty data flagged as successful, so it never reports failure.
            saveFiles[fileName].ClearData();
            saveFiles[fileName].FlagAsSaveSuccessful();
            completeCall();
        }

        internal override void deleteSave(string fileName, System.Action completeCall = null)
        {
            completeCall();
        }
    }
}
