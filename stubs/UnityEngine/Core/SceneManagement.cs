// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and the host's scene registry (Unity engine; not rebuilt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal int handle;

        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return StandIn.Engine.ActiveScene;
        }

        public static void LoadScene(string sceneName)
        {
            // Outside a frame the stub loads the scene at once, while Unity always finishes a
            // LoadScene in the next frame; inside a frame the index waits in pendingScene, and a
            // second request in the same frame replaces the first.
            StandIn.Engine.RequestScene(StandIn.Engine.SceneIndex(sceneName));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            StandIn.Engine.RequestScene(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            int index = StandIn.Engine.SceneIndex(sceneName);
            if (index < 0)
            {
                StandIn.Engine.RequestScene(index);
                return null;
            }
            int frames = 0;
            return Scheduler.Operation(op =>
            {
                op.progress = Math.Min(0.9f, 0.3f * ++frames);
                if (frames < 3 || !op.allowSceneActivation)
                {
                    return false;
                }
                StandIn.Engine.LoadSceneNow(index);
                return true;
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Scheduler.Operation(op =>
            {
                StandIn.Engine.UnloadScene(sceneName);
                return true;
            });
        }

        internal static void RaiseLoaded(Scene scene)
        {
            // Every load reports LoadSceneMode.Single here, because the stub has no additive load;
            // Unity passes the mode the scene was actually loaded with.
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        static void ResetStandIn()
        {
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static readonly List<(string name, Action builder)> scenes = new List<(string, Action)>();
        static readonly Dictionary<int, Scene> loadedScenes = new Dictionary<int, Scene>();
        static int nextSceneHandle = 1;
        static int pendingScene = -1;
        static bool initMethodsRun;

        internal static Scene ActiveScene { get; private set; }
        internal static int ActiveSceneHandle { get { return ActiveScene.handle; } }

        public static void RegisterScene(string name, Action builder)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0)
            {
                scenes[i] = (name, builder);
            }
            else
            {
                scenes.Add((name, builder));
            }
        }

        internal static int SceneIndex(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0)
            {
                i = scenes.FindIndex(s => s.name.EndsWith("/" + name, StringComparison.Ordinal));
            }
            return i;
        }

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene couldn't be loaded because it has not been registered (Engine.RegisterScene).");
            }
            else if (InFrame)
            {
                pendingScene = index;
            }
            else
            {
                LoadSceneNow(index);
            }
        }

        static void LoadPendingScene()
        {
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadSceneNow(index);
            }
        }

        internal static void LoadSceneNow(int index)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && go.sceneHandle != DontDestroyHandle)
                {
                    DestroyNow(go);
                }
            }
            loadedScenes.Clear();
            var scene = new Scene { handle = nextSceneHandle++, name = scenes[index].name, buildIndex = index };
            loadedScenes[scene.handle] = scene;
            ActiveScene = scene;
            Build(scenes[index].builder);
            if (!initMethodsRun)
            {
                initMethodsRun = true;
                // Each method marked RuntimeInitializeOnLoadMethod runs once, after the first
                // scene is built and before sceneLoaded fires, whatever load type its attribute
                // names; Unity runs BeforeSceneLoad and its other load types at separate points.
                RunInitializeOnLoadMethods();
            }
            SceneManager.RaiseLoaded(scene);
        }

        internal static void UnloadScene(string name)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && loadedScenes.TryGetValue(go.sceneHandle, out Scene s) && s.name == name)
                {
                    DestroyNow(go);
                }
            }
        }

        static void RunInitializeOnLoadMethods()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(IsGameAssembly))
            {
                foreach (Type t in LoadableTypes(a))
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        {
                            try
                            {
                                m.Invoke(null, null);
                            }
                            catch (Exception e)
                            {
                                LogException(e);
                            }
                        }
                    }
                }
            }
        }

        internal static bool IsGameAssembly(Assembly a)
        {
            string n = a.GetName().Name;
            return !a.IsDynamic && a != typeof(Engine).Assembly && !n.StartsWith("System") && !n.StartsWith("Microsoft")
                && !n.StartsWith("Newtonsoft") && !n.StartsWith("xunit") && n != "mscorlib" && n != "netstandard";
        }

        internal static Type[] LoadableTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        static void ResetScenes()
        {
            loadedScenes.Clear();
            ActiveScene = default;
            pendingScene = -1;
            initMethodsRun = false;
        }
    }
}
