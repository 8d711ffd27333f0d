// Stand-in for the Siaqodb object database: marks a string of any length (every string is stored whole here).
using System;

namespace Sqo.Attributes {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TextAttribute : Attribute {
    }
}
