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
			if (type.TypeInitializer != null) Rerun(type.TypeInitializer);
		}
	}

	/// <summary>Runs a static initializer again: ConstructorInfo.Invoke does nothing for one on this runtime.</summary>
	static void Rerun(ConstructorInfo initializer)
	{
		DynamicMethod m = new DynamicMethod("Rerun", null, Type.EmptyTypes, initializer.Module, true);
		ILGenerator il = m.GetILGenerator();
		il.Emit(OpCodes.Call, initializer);
		il.Emit(OpCodes.Ret);
		m.Invoke(null, null);
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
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
