/*
 * Marks an enum with an optional Name; at most one per enum, and it is not inherited.
 */
using System;

namespace CoreUtil.LuaCustomAttributes
{
    [AttributeUsage(AttributeTargets.Enum,
        AllowMultiple = false, Inherited = false)]
    public sealed class LuaEnum : Attribute
    {
        public string Name { get; set; }
    }
}
