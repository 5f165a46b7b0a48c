/*
 * Marks a class as an implementation of Type for autoregistration, and can be repeated to provide
 * several service types.
 */
using System;

namespace App.Platform.Ioc
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ProvidesAttribute : Attribute
    {
        public Type Type { get; protected set; }

        /// <summary>
        /// Autoregistration reads this to choose a singleton or transient lifestyle.
        /// </summary>
        public bool Singleton { get; set; } = false;

        public bool Lazy { get; set; } = true;

        public bool SpecificWins { get; set; } = true;

        public ProvidesAttribute(Type type)
        {
            Type = type;
        }
    }
}
