namespace Talneto.LanraTixPlatform.Systems.ContextMenus
{
    /// <summary>
    /// Marks a view model whose object opens a context menu.
    /// </summary>
    public interface IContextMenuTarget
    {
    }
}
