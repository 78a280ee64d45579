// Stand-in for RootMotion.InspectorComment (Final IK): an inspector label attribute.
using System;

namespace RootMotion
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorComment : Attribute
    {
        public InspectorComment(string name) { Name = name; }

        public string Name { get; }
    }
}
