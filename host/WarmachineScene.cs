// SCN_Warmachine as the editor's scene file holds it (host; no Unity counterpart): the mines' tunnel where the
// Warmachine boss is fought (Battles/Warmachine), a 10 x 4 grid (coordinates x, y at local x, 0, y). The machine
// comes from the east end and crushes the tunnel column by column over rows 0 to 3, as WarmachineBrain reads it.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        public const string WarmachineScene = "SCN_Warmachine";

        static void WarmachineBuilder()
        {
            Add<CameraSettings>(Go("CameraSettings"), "cameraType", CameraSettings.CameraType.Isometric);
            BattleGrid(10, 4);
        }
    }
}
