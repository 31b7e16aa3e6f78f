/*
 * Sends messages to the Unity console, the on-screen console or nowhere, chosen once by the mode
 * passed to the constructor. ConsoleErrorsOnly passes warnings and errors but drops plain
 * messages, and None drops everything.
 */
using UnityEngine;

public class DebugLogging
{
	public enum DebugTypes
	{
		None,
		Console,
		ConsoleErrorsOnly,
		OnScreen
	}

	private DebugTypes DebugType;

	public DebugLogging(DebugTypes debugType)
	{
		DebugType = debugType;
	}

	public void Log(string message)
	{
		// ConsoleErrorsOnly and None have no case here, so plain messages are dropped in those
		// modes.
		switch (DebugType)
		{
		case DebugTypes.OnScreen:
			DebugConsole.Log(message);
			break;
		case DebugTypes.Console:
			Debug.Log(message);
			break;
		}
	}

	public void LogWarning(string message)
	{
		switch (DebugType)
		{
		case DebugTypes.OnScreen:
			DebugConsole.Log(message, DebugConsole.LogTypes.Warning);
			break;
		case DebugTypes.Console:
			Debug.LogWarning(message);
			break;
		case DebugTypes.ConsoleErrorsOnly:
			Debug.LogWarning(message);
			break;
		}
	}

	public void LogError(string message)
	{
		switch (DebugType)
		{
		case DebugTypes.OnScreen:
			DebugConsole.Log(message, DebugConsole.LogTypes.Error);
			break;
		case DebugTypes.Console:
			Debug.LogError(message);
			break;
		case DebugTypes.ConsoleErrorsOnly:
			Debug.LogError(message);
			break;
		}
	}
}
