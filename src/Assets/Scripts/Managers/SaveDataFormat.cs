namespace pan
{
    // One save file as the platform layer holds it (PlatformBase.saveFiles): its text,
    // and whether the last load or write of it has finished.
    public class SaveDataFormat
    {
        public string data = "";
        bool ready;

        internal void SetupSaving(string newData)
        {
            data = newData ?? "";
            ready = false;
        }

        internal void SetupLoading()
        {
            ready = false;
        }

        internal bool IsReady()
        {
            return ready;
        }

        public virtual void ClearData()
        {
            data = "";
        }

        public void FlagAsSaveSuccessful()
        {
            ready = true;
        }
    }
}
