/*
 * Keeps a list of coloured log lines and draws them top-down with IMGUI in a rectangle inset 10
 * pixels from the screen edges. OnGUI measures the line height once from the first entry, derives
 * how many lines fit, and prunes the oldest before drawing. AddEntry breaks multi-line messages
 * into one entry per line, so each entry takes exactly one line height. The static entry points
 * have empty bodies, and Awake destroys the component as soon as it wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
	public class DebugLogEntry
	{
		public string message;

		public LogTypes logType;

		public DebugLogEntry(string _message, LogTypes _logType)
		{
			message = _message;
			logType = _logType;
		}
	}

	public enum LogTypes
	{
		Regular,
		Warning,
		Error
	}

	private const float PaddingX = 10f;

	private const float PaddingY = 10f;

	private const float SpacingY = 0f;

	private int m_maxCount;

	private float m_lineHeight;

	private List<DebugLogEntry> m_entries = new List<DebugLogEntry>();

	/// <summary>
	/// Sized from the screen when the component is created, so a later resolution change does not
	/// resize it.
	/// </summary>
	private Rect m_rect = new Rect(PaddingX, PaddingY, Screen.width - 20, Screen.height - 20);

	public static void EnsureInstance()
	{
	}

	private void Prune()
	{
		if (m_entries.Count > m_maxCount)
		{
			// Drops from the front, so the newest lines survive; with 30 entries and a limit of
			// 25, the first 5 go.
			m_entries.RemoveRange(0, m_entries.Count - m_maxCount);
		}
	}

	private void ClearEntries()
	{
		m_entries.Clear();
	}

	private void AddEntry(DebugLogEntry entry)
	{
		// Splitting keeps the line count in step with the fixed line height that OnGUI advances
		// by.
		if (entry.message.Contains("\n"))
		{
			string[] lines = entry.message.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				m_entries.Add(new DebugLogEntry(lines[i], entry.logType));
			}
		}
		else
		{
			m_entries.Add(entry);
		}
	}

	private static void Log(DebugLogEntry entry)
	{
	}

	public static void Log(string message, LogTypes logType = LogTypes.Regular)
	{
	}

	public static void LogWarning(string message)
	{
		Log(message, LogTypes.Warning);
	}

	public static void LogError(string message)
	{
		Log(message, LogTypes.Error);
	}

	public static void Clear()
	{
	}

	public static void DontDestroyOnLoad()
	{
	}

	private void Awake()
	{
		Object.Destroy(this);
	}

	private void OnGUI()
	{
		if (m_entries.Count == 0)
		{
			return;
		}
		if (m_lineHeight == 0f)
		{
			// Zero marks not yet measured; the first entry's height stands for every line.
			m_lineHeight = GUI.skin.label.CalcHeight(new GUIContent(m_entries[0].message), m_rect.width);
		}
		if (m_maxCount == 0)
		{
			// For example a 1080 pixel screen and 20 pixel lines give (1080 - 20) / 20 = 53 lines.
			m_maxCount = (int)((Screen.height - 20) / m_lineHeight);
		}
		Prune();
		// The rectangle is reused and moved down per line, so it has to be reset at the top of
		// each pass.
		m_rect.y = PaddingY;
		for (int i = 0; i < m_entries.Count; i++)
		{
			DebugLogEntry debugLogEntry = m_entries[i];
			switch (debugLogEntry.logType)
			{
			case LogTypes.Regular:
				GUI.color = Color.white;
				break;
			case LogTypes.Warning:
				GUI.color = Color.yellow;
				break;
			case LogTypes.Error:
				GUI.color = Color.red;
				break;
			}
			GUI.Label(m_rect, debugLogEntry.message);
			m_rect.y += m_lineHeight;
		}
	}
}
