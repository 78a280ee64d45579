namespace Talneto.LanraTix.Platform.Core.Objects
{
    using System.Collections.Generic;

    /// <summary>
    /// Event data carrying the items affected by a collection change; for a clear the sequence is
    /// empty.
    /// </summary>
    public class ItemCollectionChangedEventArgs : System.EventArgs
    {
        public ItemCollectionChangedEventArgs(IEnumerable<IItem> items)
        {
            this.Items = items;
        }

        public IEnumerable<IItem> Items
        {
            get;
        }
    }
}
