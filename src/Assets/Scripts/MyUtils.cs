/*
 * Static helpers for the game: flags read through PlayerPrefsSaves, Unix time, enum parsing, short
 * money and time strings, and config text loading. For config text, a saved Temp file in
 * persistentDataPath is used before its Resources template.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Tapitalist
{
	public static class MyUtils
	{
		private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly string[] moneySuffixes = { "", "K", "M", "B", "T", "Qa", "Qi" };

		public static bool GameNeedUpdate()
		{
			// тексты об обновлении кладутся в PlayerPrefs, когда выходит новая версия (их показывает UpdateGameModal)
			return PlayerPrefsSaves.GetString("updateGameTextEn", string.Empty) != string.Empty
				|| PlayerPrefsSaves.GetString("updateGameTextRu", string.Empty) != string.Empty;
		}

		public static bool TermsNeedAcceptance()
		{
			// TermsOfUseModal ставит флаг, когда игрок согласился
			return !PlayerPrefsSaves.GetBool("termShowedStatus");
		}

		public static long ToUnixTime(DateTime time)
		{
			// Converts to UTC first, so local and UTC inputs for the same moment give the same
			// count; the cast cuts off fractional seconds.
			return (long)(time.ToUniversalTime() - unixEpoch).TotalSeconds;
		}

		public static T StrToEnum<T>(string value)
		{
			return (T)Enum.Parse(typeof(T), value);
		}

		// 999 -> "999", 1234 -> "1.23K", 5600000 -> "5.6M"; округляем вниз, чтобы не показывать больше, чем есть
		public static string FormatMoney(this long value)
		{
			decimal amount = value;
			int suffix = 0;
			// Each pass divides by 1000 and moves one suffix up, and past Qi the amount just keeps
			// growing. Example: 1234567 becomes 1234.567, then 1.234567, with suffix M.
			while (Math.Abs(amount) >= 1000 && suffix < moneySuffixes.Length - 1)
			{
				amount /= 1000;
				suffix++;
			}
			// Truncate rounds toward zero at two decimals, so 1.234567 becomes 1.23 and the result
			// is "1.23M". For -1239 it gives -1.23, shown as "-1.23K".
			amount = decimal.Truncate(amount * 100) / 100;
			return amount.ToString("0.##", CultureInfo.InvariantCulture) + moneySuffixes[suffix];
		}

		public static string FormatGoldReserve(int gold)
		{
			// Below 10000 the full number is shown, so 9999 stays "9999" while 12345 becomes
			// "12.34K".
			if (gold < 10000)
			{
				return gold.ToString(CultureInfo.InvariantCulture);
			}
			return FormatMoney(gold);
		}

		public static string GetTimeHMS(TimeSpan t)
		{
			// The first field is total hours, so 26 hours 5 minutes shows as "26:05:00" rather
			// than wrapping at a day.
			return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
		}

		public static string GetTimeMS(TimeSpan t)
		{
			return string.Format("{0:00}:{1:00}", (int)t.TotalMinutes, t.Seconds);
		}

		// часы показываем, только если они есть
		public static string GetTimeMSAlternative(TimeSpan t)
		{
			if (t.TotalHours >= 1)
			{
				return GetTimeHMS(t);
			}
			return GetTimeMS(t);
		}

		public static string GetPermFileContent(string filename)
		{
			return Resources.Load<TextAsset>("Config/" + filename + "Perm").text;
		}

		// сохранённый прогресс, а если его ещё нет - шаблон из Resources
		public static string GetTempFileContent(string filename)
		{
			string fPath = GetTempFilePath(filename);

			if (!File.Exists(fPath))
			{
				return GetTempFileTemplate(filename);
			}
			return File.ReadAllText(fPath);
		}

		public static string GetTempFileTemplate(string filename)
		{
			return Resources.Load<TextAsset>("Config/" + filename + "Temp").text;
		}

		public static void RemoveTempFile(string filename)
		{
			string fPath = GetTempFilePath(filename);

			if (File.Exists(fPath))
			{
				File.Delete(fPath);
			}
		}

		private static string GetTempFilePath(string filename)
		{
			return Application.persistentDataPath + "/" + filename + "Temp";
		}
	}
}
