namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// A named marker the user places at Location.
    /// </summary>
    public class Annotation : Item
    {
        public Annotation(ItemId id) : base(id)
        {
        }
    }
}
