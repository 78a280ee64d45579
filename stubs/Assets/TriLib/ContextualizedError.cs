// Stand-in for TriLibCore.ContextualizedError (TriLib 2): a load error with its context.
using System;

namespace TriLibCore
{
    public class ContextualizedError : Exception, IContextualizedError
    {
        private readonly AssetLoaderContext m_context;

        public ContextualizedError(Exception inner, AssetLoaderContext context) : base(inner.Message, inner) { m_context = context; }

        public Exception GetInnerException() => InnerException;
        public AssetLoaderContext GetContext() => m_context;
    }
}
