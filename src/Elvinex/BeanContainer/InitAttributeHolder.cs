/*
 * Pairs an Init method with its target instance and attribute, so ExecuteInit can sort the pairs
 * by Order before invoking them.
 */
using System;
using System.Reflection;

namespace Elvinex.BeanContainer
{
    public class InitAttributeHolder : IComparable, IComparable<InitAttributeHolder>
    {
        public readonly InitAttribute initAttribute;
        public readonly MethodInfo methodInfo;
        public readonly object obj;

        public InitAttributeHolder(InitAttribute initAttribute, MethodInfo methodInfo, object obj)
        {
            this.initAttribute = initAttribute;
            this.methodInfo = methodInfo;
            this.obj = obj;
        }

        public int CompareTo(object obj)
        {
            InitAttributeHolder other = obj as InitAttributeHolder;
            if (other != null)
            {
                return CompareTo(other);
            }
            // Anything that is not a holder, including null, compares as smaller, so the holder
            // sorts after it.
            return 1;
        }

        public int CompareTo(InitAttributeHolder other)
        {
            // Difference of the Orders: 5 against 100 gives -95, so the method with Order 5 runs
            // first.
            return initAttribute.Order - other.initAttribute.Order;
        }
    }
}
