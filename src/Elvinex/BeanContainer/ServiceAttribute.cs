/*
 * Marks a class for registration; it cannot be combined with ComponentAttribute.
 */
using System;

namespace Elvinex.BeanContainer
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ServiceAttribute : Attribute
    {
        public ServiceAttribute() {}
        public Type Type { get; set; }
    }
}
