/*
 * Marks a class; it can be applied once per class and is inherited by subclasses.
 */
using System;

namespace DralaTec.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class OfflineClassAttribute : Attribute
    {
        public OfflineClassAttribute() : base() { }
    }
}
