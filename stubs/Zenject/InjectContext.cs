// Stand-in for Zenject.InjectContext (Zenject): what is being resolved, handed to FromMethod and OnInstantiated callbacks.
using System;

namespace Zenject
{
    public class InjectContext
    {
        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public object ObjectInstance { get; set; }
    }
}
