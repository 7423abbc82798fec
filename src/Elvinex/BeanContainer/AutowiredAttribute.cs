/*
 * Marks a field or property for injection; Type, when set, picks the container entry.
 */
using System;

namespace Elvinex.BeanContainer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AutowiredAttribute : Attribute
    {
        public AutowiredAttribute() {}
        
        public Type Type { get; set; }
    }
}
