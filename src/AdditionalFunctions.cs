/*
 * Parses a date string with DateTime.Parse and returns either its Windows file time or its hour of
 * day.
 */
using System;

namespace sollatix.cslib
{
	public sealed class AdditionalFunctions
	{
		public static long ParseDateToFileTime(string dateString)
		{
			return DateTime.Parse(dateString).ToFileTime();
		}
		public static int ParseDateToHour(string dateString)
		{
			return DateTime.Parse(dateString).Hour;
		}
	}
}
