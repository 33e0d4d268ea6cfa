// Stand-in for Beebyte Obfuscator (SkipAttribute, SkipRenameAttribute), written from the project's callers.
using System;

namespace Beebyte.Obfuscator
{
    /// <summary>Marks a member the obfuscator leaves alone. Written [Skip] or [SkipAttribute].</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SkipAttribute : Attribute
    {
    }

    /// <summary>Marks a member whose name the obfuscator keeps. Written [SkipRename] or [SkipRenameAttribute].</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SkipRenameAttribute : Attribute
    {
    }
}
