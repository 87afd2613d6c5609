// Stand-in for the attributes that tell the Android build how to expose or keep .NET members: here they
// only mark the code (no Java code is generated and no linker runs).
using System;

namespace Java.Interop
{
    /// <summary>Exposes a method to Java under its own name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Android.Runtime
{
    /// <summary>Keeps a type or member from the linker.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
