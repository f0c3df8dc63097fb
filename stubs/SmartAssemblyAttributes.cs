// Stand-in for the obfuscator's marker attributes (SmartAssembly.Attributes), which no package
// registry serves. They only mark a type or member to be left unrenamed, so they carry nothing.
using System;

namespace SmartAssembly.Attributes.Integration
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotObfuscateTypeAttribute : Attribute
    {
    }
}
