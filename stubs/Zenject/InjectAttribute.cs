// Stand-in for Zenject.InjectAttribute (Zenject): marks a constructor, method, field or property the container fills.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
        public object Id { get; set; }
    }
}
