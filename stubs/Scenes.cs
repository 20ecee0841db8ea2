// Stand-in of the Unity engine (see README.md): scenes. A build index runs what the host added for it
// with SceneManager.AddScene; one that the host did not add loads an empty scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal float progressField;
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : progressField; } }
	}

	public static partial class Application
	{
		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static bool CanStreamedLevelBeLoaded(int index) { return SceneManager.builds.ContainsKey(index); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
		public bool IsValid() { return handle != 0; }
		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return Engine.objects.Where(g => g.transform.parent == null && g.sceneHandle == h && !g.dontDestroy).ToArray();
		}
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<int, KeyValuePair<string, Action>> builds = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static readonly List<Scene> loaded = new List<Scene>();
		static readonly List<KeyValuePair<AsyncOperation, Scene>> loads = new List<KeyValuePair<AsyncOperation, Scene>>();
		static readonly List<LoadSceneMode> modes = new List<LoadSceneMode>();
		static Scene active;
		static int nextHandle;
		internal static int creatingHandle;

		public static event UnityAction<Scene> sceneUnloaded;

		/// <summary>Host call: what a build index holds (the objects its build action makes, wired as the scene wires them).</summary>
		public static void AddScene(int buildIndex, string name, Action build)
		{
			builds[buildIndex] = new KeyValuePair<string, Action>(name, build);
		}

		internal static void ResetState()
		{
			builds.Clear();
			loaded.Clear();
			loads.Clear();
			modes.Clear();
			sceneUnloaded = null;
			active = NewScene(0);
			loaded.Add(active);
			creatingHandle = active.handle;
		}

		static Scene NewScene(int buildIndex)
		{
			KeyValuePair<string, Action> b;
			builds.TryGetValue(buildIndex, out b);
			return new Scene { handle = ++nextHandle, buildIndex = buildIndex, name = b.Key ?? "" };
		}

		public static int sceneCountInBuildSettings { get { return builds.Count == 0 ? 0 : builds.Keys.Max() + 1; } }
		public static Scene GetActiveScene() { return active; }

		static int IndexOf(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> b in builds) if (b.Value.Key == name) return b.Key;
			return -1;
		}

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		/// <summary>
		/// Unlike Unity, which logs an error and loads nothing for a scene name not in the build
		/// settings, this stub turns an unknown name into build index -1 and loads an empty scene
		/// under it.
		/// </summary>
		public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			AsyncOperation op = LoadSceneAsync(sceneBuildIndex, mode);
			op.progressField = 0.9f;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add(new KeyValuePair<AsyncOperation, Scene>(op, NewScene(sceneBuildIndex)));
			modes.Add(mode);
			return op;
		}

		/// <summary>
		/// Unlike Unity, which will not unload the last loaded scene, this stub unloads any loaded
		/// scene whose name matches, even when it is the only one.
		/// </summary>
		public static bool UnloadScene(string sceneName)
		{
			Scene s = loaded.FirstOrDefault(x => x.name == sceneName);
			if (!s.IsValid()) return false;
			Unload(s);
			return true;
		}

		static void Unload(Scene s)
		{
			foreach (GameObject g in s.GetRootGameObjects()) Engine.DestroyNow(g);
			loaded.RemoveAll(x => x.handle == s.handle);
			if (active.handle == s.handle && loaded.Count > 0) active = loaded[0];
			creatingHandle = active.handle;
			Notify(() => sceneUnloaded?.Invoke(s));
		}

		// Loading goes on over frames: progress climbs to 0.9 and stops there until activation is allowed.
		internal static void AdvanceLoads()
		{
			foreach (KeyValuePair<AsyncOperation, Scene> l in loads)
				l.Key.progressField = Mathf.Min(0.9f, l.Key.progressField + 0.3f);
		}

		internal static void FinishLoads()
		{
			while (loads.Count > 0 && loads[0].Key.progressField >= 0.9f && loads[0].Key.allowSceneActivation)
			{
				AsyncOperation op = loads[0].Key;
				Scene scene = loads[0].Value;
				LoadSceneMode mode = modes[0];
				loads.RemoveAt(0);
				modes.RemoveAt(0);
				if (mode == LoadSceneMode.Single)
				{
					active = scene;
					foreach (Scene old in loaded.ToArray())
					{
						foreach (GameObject g in old.GetRootGameObjects()) Engine.DestroyNow(g);
						loaded.Remove(old);
						Notify(() => sceneUnloaded?.Invoke(old));
					}
					foreach (GameObject g in Engine.objects.Where(o => o.transform.parent == null)) g.sceneHandle = scene.handle;
				}
				loaded.Add(scene);
				Build(scene);
				op.isDone = true;
			}
		}

		// A handler's exception is logged, as Unity logs it, and the load goes on.
		static void Notify(Action call)
		{
			try { call(); }
			catch (Exception e) { Engine.LogException(e); }
		}

		static void Build(Scene scene)
		{
			KeyValuePair<string, Action> b;
			int before = creatingHandle;
			creatingHandle = scene.handle;
			Engine.deferDepth++;
			List<GameObject> existing = Engine.objects.ToList();
			try
			{
				if (builds.TryGetValue(scene.buildIndex, out b) && b.Value != null) b.Value();
			}
			finally
			{
				Engine.deferDepth--;
				creatingHandle = active.handle == scene.handle ? scene.handle : before;
			}
			foreach (GameObject g in Engine.objects.Except(existing).Where(o => o.transform.parent == null).ToArray()) Engine.Refresh(g);
		}
	}
}
