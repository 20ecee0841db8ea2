using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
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

	// The static fields' first values, taken once before any game code runs: a type initializer
	// that has run cannot be run again, so each test gets copies of these instead.
	static readonly List<KeyValuePair<FieldInfo, object>> firstValues = FirstValues();

	static List<KeyValuePair<FieldInfo, object>> FirstValues()
	{
		List<KeyValuePair<FieldInfo, object>> values = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type type in typeof(PlayerScript).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition) continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) values.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		return values;
	}

	static object Copy(object value)
	{
		if (value is Array array) return array.Clone();
		if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> v in firstValues) v.Key.SetValue(null, Copy(v.Value));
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
