using System;
using System.Globalization;

namespace TordeRel
{
	public static class ActionExtensions
	{
		public static void InvokeNullChecked<T>(this Action<T> action, T argument)
		{
			if (action != null)
				action(argument);
		}
	}

	public static class DateTimeExtensions
	{
		/// <summary>
		/// The time in UTC as "yyyy-MM-dd HH:mm:ssZ", which sorts as text in time order.
		/// </summary>
		public static string ToSortableUtcStringFast(this DateTime dateTime)
		{
			return dateTime.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture);
		}
	}

	public static class StringExtensions
	{
		public static string Quoted(this string text)
		{
			return "\"" + text + "\"";
		}
	}
}

namespace TordeRel.WinRT
{
	public static class WinRTHelper
	{
		public static bool IsEnum(Type type)
		{
			return type.IsEnum;
		}
	}
}
