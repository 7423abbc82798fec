/*
 * Serializable condition made of a string key, an int value, a compare type and an extra attach
 * string.
 */
using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Condition
    {
        public string key { get; set; }
        public int value { get; set; }
        public ConditionCompareType compareType { get; set; }
        public string attach { get; set; }
    }
}
