/*
 * Static helpers: a UTC Unix timestamp rounded down to the hour, a loose e-mail shape check,
 * quadratic easing, a quadratic Bezier point and an in-place shuffle. None of them keeps state
 * apart from the compiled e-mail pattern.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TALNETRO
{
	public static class Utilities
	{
		private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		// The current UTC time cut to the hour, as Unix seconds.
		public static long GetUTCTimeStampOnlyHour()
		{
			DateTime now = DateTime.UtcNow;
			// Drops the minutes and seconds, so 10:47:12 UTC becomes 10:00:00 and every call
			// within the same hour returns the same value.
			DateTime hour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc);
			return new DateTimeOffset(hour).ToUnixTimeSeconds();
		}

		public static bool IsEmailValid(string email)
		{
			return !string.IsNullOrEmpty(email) && EmailPattern.IsMatch(email.Trim());
		}

		public static float Ease(float t, EaseType type)
		{
			t = Mathf.Clamp01(t);
			if (type == EaseType.In)
				return t * t;

			return t * (2f - t);
		}

		// Quadratic Bezier point from p0 to p2 pulled by p1.
		public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
		{
			float u = 1f - t;
			return u * u * p0 + 2f * u * t * p1 + t * t * p2;
		}

		public static void ShuffleFast<T>(List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				// The int overload of Range excludes its maximum, so i + 1 lets an element stay
				// where it is.
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
