using System.Reflection;

namespace App.Platform.Utils
{
    /// <summary>
    /// Reads an object's property by its name.
    /// </summary>
    public static class Kvc
    {
        /// <summary>
        /// Null when the object is null or has no such public property.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            return obj?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(obj);
        }
    }
}
