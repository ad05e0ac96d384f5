/*
 * Wraps a SaveDataHelper that stores typed values under string attribute names. Awake makes the
 * first instance the static singleton and gives every instance a new, empty helper.
 * SetCurrentSaveFile later replaces the singleton's helper with a loaded save. Each getter passes
 * its fallback value on to the helper.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

namespace pan
{
    public class SaveManager : MonoBehaviour
    {
        #region variables

        public delegate void SaveList();

        public static SaveManager instance;

        private SaveDataHelper currentSave;

        public SaveList DoLoadSave;

        public SaveList DoUpdateSave;
        #endregion


        public void Awake()
        {
            // Only the first SaveManager to wake becomes instance. Later ones keep their own
            // helper, which static callers never reach.
            if (!instance)
            {
                instance = this;
            }
            currentSave = new SaveDataHelper();
        }


        public static SaveManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void AddInt(string attribute, int value)
        {
           
            currentSave.AddInt(attribute, value);
        }

        public void AddBool(string attribute, bool value)
        {
         
            currentSave.AddBool(attribute, value);
        }

        public void AddString(string attribute, string value)
        {
           
            currentSave.AddString(attribute, value);
        }

        public int GetInt(string attribute, int standardValue)
        {
          
            return currentSave.GetInt(attribute, standardValue);
        }

        public bool GetBoolean(string attribute, bool standardValue)
        {
            return currentSave.GetBoolean(attribute, standardValue);
        }

        public string GetString(string attribute, string standardValue)
        {
            return currentSave.GetString(attribute, standardValue);
        }

        internal static void SetCurrentSaveFile(SaveDataFormat savedata)
        {
            // The as cast yields null for anything that is not a SaveDataHelper, after which every
            // Add or Get call throws NullReferenceException. The call also throws if no
            // SaveManager has woken.
            instance.currentSave=savedata as SaveDataHelper;
        }
    }
}
