using System;
using System.Globalization;

/// <summary>
/// Reads the values MiniJSON returns.
/// </summary>
public static class MiniJsonHelper
{
	/// <summary>
	/// A number as MiniJSON returns it (long or double), or a numeric string, as float.
	/// </summary>
	public static float ReadObjectToFloat(object value)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}
}
