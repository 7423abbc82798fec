/*
 * Copies public property values by name from one object to another using reflection.
 */
using System;
using System.Reflection;

namespace Elvinex.Util
{
    public static class ModelUtil
    {
        public static void CopyProperties<S, T>(S source, ref T target)
        {
            try
            {
                // Uses the runtime types, so properties declared only on derived types are
                // included; a null source or target makes GetType throw.
                Type sourceType = source.GetType();
                Type targetType = target.GetType();
                foreach (PropertyInfo sip in sourceType.GetProperties())
                {
                    PropertyInfo tip = targetType.GetProperty(sip.Name);
                    object value = sip.GetValue(source, null);
                    // Null source values are skipped and leave the target's value; a same-named
                    // property of an incompatible type makes SetValue throw.
                    if (tip != null && value != null)
                    {
                        tip.SetValue(target, value, null);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
