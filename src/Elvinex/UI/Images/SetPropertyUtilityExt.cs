/*
 * Assignment helpers that write a new value into a field only when it differs and report whether
 * anything changed. Callers can then skip follow-up work when a property is set to its current
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinex.UI.Images
{
    internal static class SetPropertyUtilityExt
    {
        /// <summary>
        /// Compares the four channels one by one and returns true only when at least one of them
        /// changed.
        /// </summary>
        public static bool SetColor(ref Color32 currentValue, Color32 newValue)
        {
            if (((currentValue.r == newValue.r) &&
                (currentValue.g == newValue.g) &&
                (currentValue.b == newValue.b) &&
                (currentValue.a == newValue.a)))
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
            // Two nulls count as equal, while a null current value with a non-null new value
            // counts as a change and is assigned.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
