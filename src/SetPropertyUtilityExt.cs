/*
 * Setter helpers that assign newValue to the referenced field only when it differs, returning true
 * on assignment, so callers can act only on real changes.
 */
using System;
using UnityEngine;

internal static class SetPropertyUtilityExt
{
	public static bool SetColor(ref Color currentValue, Color newValue)
	{
		// Each channel is compared exactly, so alpha 0.5 against 0.5000001 counts as a change.
		if ((currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a))
		{
			return false;
		}
		currentValue = newValue;
		return true;
	}

	public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
	{
		if (currentValue.Equals(newValue))
		{
			return false;
		}
		currentValue = newValue;
		return true;
	}

	public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
	{
		// Two nulls count as equal; a null old value with a non-null new one is assigned;
		// otherwise currentValue's Equals decides.
		if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
		{
			return false;
		}
		currentValue = newValue;
		return true;
	}
}
