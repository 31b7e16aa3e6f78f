/*
 * Project-wide helpers. String parsing for the CSV data (ParseInt, ParseEnum; ParseEnum also serves
 * the static form Extensions.ParseEnum<T>(text)), timer text for countdowns, and whether the
 * current touch is over a UI element (so a tap on a button does not also light the torch).
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Extensions
{
    // "42", " 42\r" and "1,000" read as numbers whatever the device's language
    public static int ParseInt(this string _text)
    {
        return int.Parse(_text.Trim(), NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
    }

    // Case-insensitive, surrounding whitespace ignored: "collectChest " reads as CollectChest
    public static T ParseEnum<T>(this string _text) where T : struct
    {
        return (T)Enum.Parse(typeof(T), _text.Trim(), true);
    }

    /// <summary>
    /// Countdown text for a number of seconds (negative counts as 0). Without a format: "hh:mm:ss"
    /// when at least an hour is left (hours are not wrapped at 24, so 48 hours read "48:00:00"),
    /// otherwise "mm:ss". A format replaces "hh", "mm" and "ss" with two-digit hours, minutes and
    /// seconds; without "hh" the minutes count every minute left ("mm:ss" of 2 hours is "120:00").
    /// </summary>
    public static string FormatSecondToTimer(float _seconds, string _format = "")
    {
        int totalSeconds = _seconds > 0.0f ? Mathf.FloorToInt(_seconds) : 0;

        if (string.IsNullOrEmpty(_format))
        {
            _format = totalSeconds >= 3600 ? "hh:mm:ss" : "mm:ss";
        }

        bool showHours = _format.Contains("hh");
        bool showMinutes = _format.Contains("mm");

        int hours = showHours ? totalSeconds / 3600 : 0;
        int minutes = showMinutes ? (totalSeconds - hours * 3600) / 60 : 0;
        int seconds = totalSeconds - hours * 3600 - minutes * 60;

        return _format.Replace("hh", hours.ToString("00"))
                      .Replace("mm", minutes.ToString("00"))
                      .Replace("ss", seconds.ToString("00"));
    }

    // True while a touch (or, in the editor, the mouse) is over a UI element
    public static bool IsPointerOverUI()
    {
        EventSystem eventSystem = EventSystem.current;

        if (eventSystem == null)
        {
            return false;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (eventSystem.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
            {
                return true;
            }
        }

        return eventSystem.IsPointerOverGameObject();
    }
}
