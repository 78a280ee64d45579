// Stand-in for TriLibCore.IContextualizedError (TriLib 2): a load error with its context.
using System;

namespace TriLibCore
{
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }
}
