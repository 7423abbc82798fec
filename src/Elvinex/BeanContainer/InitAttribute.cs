/*
 * Marks a public parameterless method to run after injection; a lower Order runs earlier.
 */
using System;

namespace Elvinex.BeanContainer
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public class InitAttribute : Attribute
    {
        public InitAttribute()
        {
            Order = 100;
        }

        public int Order { get; set; }
    }
}
