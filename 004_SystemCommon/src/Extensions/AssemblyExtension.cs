/*
 * Reads the GuidAttribute declared directly on an assembly and returns its value, or Guid.Empty
 * when none is present.
 */
namespace System.Common.Extensions
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    
    public static class AssemblyExtension
    {
        public static Guid GetGuid(Assembly assembly)
        {
            var attributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                var attribute = attributes[0] as GuidAttribute;
                if (attribute != null)
                    return new Guid(attribute.Value);
            }
            return Guid.Empty;
        }
    }
}
