using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new start of the player: Engine.Reset(), the game's static fields back to
/// their first values, and an empty save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
		Engine.Reset();
		foreach (Type type in typeof(PlayerScript).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (type.TypeInitializer != null) RunTypeInitializer(type.TypeInitializer);
		}
	}

	// TypeInitializer.Invoke does not run a static constructor again on .NET; a call from IL does.
	static void RunTypeInitializer(ConstructorInfo cctor)
	{
		DynamicMethod m = new DynamicMethod("cctor", null, Type.EmptyTypes, cctor.Module, true);
		ILGenerator il = m.GetILGenerator();
		il.Emit(OpCodes.Call, cctor);
		il.Emit(OpCodes.Ret);
		m.Invoke(null, null);
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
	}

	/// <summary>
	/// A level at a build index: floor, start line at 2, the finish and the right limit as given. The
	/// first one loaded brings the managers and the game manager that then lives on across levels.
	/// </summary>
	protected static void AddLevel(int index, float finishX, float rightLimit)
	{
		UnityEngine.SceneManagement.SceneManager.AddScene(index, "Level" + index, () =>
		{
			if (!Reset_GameManager.instance) { LevelScene.Managers(); LevelScene.GameManagerAndUI(new float[54]); }
			else LevelScene.Music();
			LevelScene.Box("Floor", 10f, -0.5f, 80f, 1f);
			LevelScene.Setup(new Vector3(0f, 0.5f, 0f), 2f, finishX, new Vector2(-15f, -10f), new Vector2(rightLimit, 60f));
			LevelScene.Player(0f, 0.5f);
		});
	}

	/// <summary>An air enemy: tag Enemy on a shot's layer, a body, a trigger, its mesh and renderer, aimed at the player.</summary>
	protected static EnemyScript Enemy(float x, float y)
	{
		GameObject g = LevelScene.Obj("Enemy", null, x, y);
		g.tag = "Enemy";
		g.layer = LevelScene.BlockLayer;
		g.AddComponent<CircleCollider2D>().isTrigger = true;
		g.AddComponent<Rigidbody2D>();
		g.AddComponent<MeshRenderer>();
		LevelScene.Obj("Mesh", g.transform);
		EnemyScript e = g.AddComponent<EnemyScript>();
		e.mode = EnemyScript.EnemyMode.Air;
		e.target = GameObject.FindWithTag("Player")?.transform;
		return e;
	}

	/// <summary>Loads a scene the host added and lets its first frames run.</summary>
	protected static void Load(int buildIndex, float seconds = 0.1f)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(buildIndex);
		Engine.Run(seconds);
	}

	protected static void Press(string button)
	{
		Input.SetButton(button, true);
		Engine.Frame();
		Input.SetButton(button, false);
		Engine.Frame();
	}

	protected static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.Frame();
	}
}
