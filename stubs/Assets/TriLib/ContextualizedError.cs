// Stand-in for TriLibCore.ContextualizedError (TriLib 2): a load error with its context.
using System;

namespace TriLibCore
{
    public class ContextualizedError : Exception, IContextualizedError
    {
        public ContextualizedError(Exception inner) : base(inner.Message, inner) { }

        public Exception GetInnerException() => InnerException;
    }
}
