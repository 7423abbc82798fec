/*
 * Lists every value of enum T by casting Enum.GetValues into a List<T>.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elvinex.Util
{
    public static class EnumUtil
    {
        public static List<T> ListEnumValue<T>()
        {
            return System.Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
