/*
 * Defines two attributes that attach a display name, one allowed only on classes and one only on
 * enums; AppCode's enums use the enum form.
 */
using System;

namespace Burst.Shared.ForDebug
{
    /// <summary>
    /// デバッグメニューで用いる named attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DebugNamingClassAttribute : Attribute
    {
        public DebugNamingClassAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// デバッグメニューで用いる named attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class DebugNamingEnumAttribute : Attribute
    {
        public DebugNamingEnumAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
