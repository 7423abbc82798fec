/*
 * Marks a class for registration; a subclass does not inherit the mark.
 */
using System;

namespace Elvinex.BeanContainer
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute() { }
        public Type Type { get; set; }
    }
}
