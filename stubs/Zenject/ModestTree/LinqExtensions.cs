// Stand-in for ModestTree.LinqExtensions (Zenject's ModestTree utilities): list helpers the code calls.
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static int IndexOf<T>(this IList<T> list, T item) => list.IndexOf(item);
    }
}
