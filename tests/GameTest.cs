using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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

	// The first values of the game's static fields, taken once before any game code runs: a type
	// initializer runs only once per process, invoking it again does nothing.
	static Dictionary<FieldInfo, object> firstValues;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
		Engine.Reset();
		if (firstValues == null)
		{
			firstValues = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(PlayerScript).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = Copy(f.GetValue(null));
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in firstValues) first.Key.SetValue(null, Copy(first.Value));
	}

	// Arrays and lists are copied, so that a test's changes to them do not reach the next test.
	static object Copy(object value)
	{
		if (value is Array a) return a.Clone();
		if (value is IList && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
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
