// Stand-in for Candlelight Property Backing Field (PropertyBackingFieldAttribute), written from the project's callers.
using System;

namespace Candlelight
{
    /// <summary>
    /// Names the property a serialized field backs, optionally with an attribute type and its arguments
    /// for the inspector. Nothing reads it outside the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyBackingFieldAttribute : Attribute
    {
        public PropertyBackingFieldAttribute(string propertyName)
        {
        }

        public PropertyBackingFieldAttribute(string propertyName, Type overrideAttributeType, params object[] overrideAttributeArgs)
        {
        }
    }
}
