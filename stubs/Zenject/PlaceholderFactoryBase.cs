// Stand-in for Zenject.PlaceholderFactoryBase (Zenject): a factory whose Create is wired by its BindFactory binding.
namespace Zenject
{
    public abstract class PlaceholderFactoryBase
    {
        internal System.Func<TypeValuePair[], object> m_Make;

        protected object CreateInternal(params TypeValuePair[] args)
            => m_Make != null ? m_Make(args) : throw new ZenjectException($"Factory '{GetType()}' was not made by a BindFactory binding.");
    }
}
