namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// Entry whose value is its Text returned unchanged, null included.
    /// </summary>
    public class InformationItemText : InformationItem
    {
        public string Text { get; set; }

        public override string GetValue()
        {
            return Text;
        }
    }
}
