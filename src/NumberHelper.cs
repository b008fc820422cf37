using System;

/// <summary>
/// Number helpers.
/// </summary>
public static class NumberHelper
{
	/// <summary>
	/// Rounds to the nearest whole number, halves away from zero.
	/// </summary>
	public static int Round(double value) {
		return (int)Math.Round(value, MidpointRounding.AwayFromZero);
	}

	/// <summary>
	/// The value clamped between min and max.
	/// </summary>
	public static int Range(int min, int value, int max) {
		if (value < min) return min;
		if (value > max) return max;
		return value;
	}

	/// <summary>
	/// A random int from min up to, not including, max.
	/// </summary>
	public static int Dice(int min, int max) {
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// A seed that is the same for the same text on every run and machine.
	/// </summary>
	public static int SeedByString(string text) {
		unchecked {
			int hash = (int)2166136261;
			foreach (char c in text ?? string.Empty) {
				hash = (hash ^ c) * 16777619;
			}
			return hash;
		}
	}

	/// <summary>
	/// The value now and the value after a pending change, as "now→after".
	/// </summary>
	public static string PMBody(double current, double after, string format) {
		return current.ToString(format) + "→" + after.ToString(format);
	}
}
