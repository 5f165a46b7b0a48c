using System;

namespace Member.Base
{
    /// <summary>
    /// Fluent helpers for building views in one expression.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs action on item and returns item.
        /// </summary>
        public static T Invoke<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }
    }
}
