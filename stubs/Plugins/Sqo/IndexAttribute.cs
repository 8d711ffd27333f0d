// Stand-in for the Siaqodb object database: marks an indexed field or property (lookups here scan the type's objects).
using System;

namespace Sqo.Attributes {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class IndexAttribute : Attribute {
    }
}
