/*
 * Enumeration that tells a base-class object from a subclass object, numbered from zero.
 */
namespace DustinHorne.Json.Examples
{
		public enum JNObjectType
		{
				BaseClass = 0,
				SubClass = 1,
		}
}
