// Stand-in for the Unity engine: scenes built by the host's registered builders, loaded, unloaded and made active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action work;
        internal int framesLeft = 1;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Nothing here reads allowSceneActivation, so a load finishes on schedule even when it is
        /// false; Unity holds such a load before activating the scene.
        /// </summary>
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int index;
        internal Scene(int index) { this.index = index; }
        public int buildIndex { get { return index; } }
        public string name
        {
            get
            {
                KeyValuePair<string, Action> b;
                return EngineLoop.sceneBuilders.TryGetValue(index, out b) ? b.Key : "";
            }
        }
        public bool isLoaded { get { return EngineLoop.loadedScenes.Contains(index); } }
        public static bool operator ==(Scene a, Scene b) { return a.index == b.index; }
        public static bool operator !=(Scene a, Scene b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
        public override int GetHashCode() { return index; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(EngineLoop.activeScene); }
        public static Scene GetSceneByBuildIndex(int i) { return new Scene(i); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            EngineLoop.activeScene = scene.buildIndex;
            return true;
        }

        /// <summary>Loads at the end of this frame, as Unity does on the next.</summary>
        public static void LoadScene(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(buildIndex, mode).framesLeft = 0; }
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(IndexOf(name), mode); }

        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation { work = () => Load(buildIndex, mode) };
            EngineLoop.sceneOps.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(IndexOf(name), mode); }

        /// <summary>
        /// Here unloading the only loaded scene succeeds and leaves loadedScenes empty with
        /// activeScene unchanged, while Unity refuses to unload the last loaded scene.
        /// </summary>
        public static bool UnloadScene(int buildIndex)
        {
            if (!EngineLoop.loadedScenes.Contains(buildIndex)) return false;
            foreach (GameObject g in EngineLoop.Live)
            {
                if (g.sceneIndex == buildIndex && g.transform.parent == null) EngineLoop.DestroyNow(g);
            }
            EngineLoop.loadedScenes.Remove(buildIndex);
            if (EngineLoop.activeScene == buildIndex && EngineLoop.loadedScenes.Count > 0) EngineLoop.activeScene = EngineLoop.loadedScenes[0];
            return true;
        }
        public static bool UnloadScene(Scene scene) { return UnloadScene(scene.buildIndex); }
        public static bool UnloadScene(string name) { return UnloadScene(IndexOf(name)); }

        static int IndexOf(string name)
        {
            return EngineLoop.sceneBuilders.Where(b => b.Value.Key == name).Select(b => b.Key).DefaultIfEmpty(-1).First();
        }

        internal static void ClearHandlers() { sceneLoaded = null; }

        internal static void Progress()
        {
            foreach (AsyncOperation op in EngineLoop.sceneOps.ToList())
            {
                if (op.framesLeft-- > 0) continue;
                EngineLoop.sceneOps.Remove(op);
                op.work();
                op.isDone = true;
            }
        }

        static void Load(int buildIndex, LoadSceneMode mode)
        {
            KeyValuePair<string, Action> builder;
            if (!EngineLoop.sceneBuilders.TryGetValue(buildIndex, out builder))
            {
                Debug.LogError("Scene " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in EngineLoop.Live)
                {
                    if (g.transform.parent == null && g.sceneIndex != EngineLoop.DontDestroyScene) EngineLoop.DestroyNow(g);
                }
                EngineLoop.loadedScenes.Clear();
            }
            EngineLoop.loadedScenes.Add(buildIndex);
            if (mode == LoadSceneMode.Single) EngineLoop.activeScene = buildIndex;
            EngineLoop.buildingScene = buildIndex;
            try { EngineLoop.Build(builder.Value); }
            finally { EngineLoop.buildingScene = null; }
            if (sceneLoaded != null) sceneLoaded(new Scene(buildIndex), mode);
        }
    }
}
