/*
 * Marks a class or struct with an optional Name; at most one per type, and subclasses do not
 * inherit it.
 */
using System;

namespace CoreUtil.LuaCustomAttributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct,
        AllowMultiple = false, Inherited = false)]
    public sealed class LuaClass : Attribute
    {
        public string Name { get; set; }
    }
}
