/*
 * Stores bools as ints and dates as round-trip strings in PlayerPrefs, so each Get reads back what
 * its Set wrote.
 */
using System;
using System.Globalization;
using UnityEngine;

// PlayerPrefs для типов, которых в нём нет
public static class PlayerPrefsSaves
{
	public static bool GetBool(string key)
	{
		// Only 1 counts as true; a missing key gives 0 and so false.
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	// DateTime.MinValue, если дата не сохранялась
	public static DateTime GetDateTime(string key)
	{
		string value = PlayerPrefs.GetString(key, string.Empty);
		if (value == string.Empty)
		{
			return DateTime.MinValue;
		}
		return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}

	public static void SetDateTime(string key, DateTime value)
	{
		// The "o" format keeps the DateTime Kind, which RoundtripKind in GetDateTime restores.
		PlayerPrefs.SetString(key, value.ToString("o", CultureInfo.InvariantCulture));
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}
}
