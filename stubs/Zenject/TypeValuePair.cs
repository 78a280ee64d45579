// Stand-in for Zenject.TypeValuePair (Zenject): an extra argument with its declared type, so a null value still matches.
using System;

namespace Zenject
{
    public struct TypeValuePair
    {
        public Type Type;
        public object Value;

        public TypeValuePair(Type type, object value) { Type = type; Value = value; }
    }
}
