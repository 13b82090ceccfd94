/*
 * Marks a method with an optional Name; at most one per method, and overrides do not inherit it.
 */
using System;

namespace CoreUtil.LuaCustomAttributes
{
    [AttributeUsage(AttributeTargets.Method,
        AllowMultiple = false, Inherited = false)]
    public sealed class LuaBuiltin : Attribute
    {
        public string Name { get; set; }
    }
}
