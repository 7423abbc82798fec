/*
 * Thrown when a class carries both ServiceAttribute and ComponentAttribute.
 */
using System;

namespace Elvinex.BeanContainer
{
    public class CustomerAttributeException : Exception
    {
        public CustomerAttributeException() { }
        
        public CustomerAttributeException(string msg) : base(msg) { }
    }
}
