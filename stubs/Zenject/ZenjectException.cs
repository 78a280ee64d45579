// Stand-in for Zenject.ZenjectException (Zenject): a failed binding or resolve.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }
}
