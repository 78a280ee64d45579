/*
 * Plain string description of an item, with identifiers built from its type name, name and id.
 */
namespace Talneto.LanraTix.Platform.Core.Objects {
    public class ItemDescriptor {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public ItemDescriptor() {
        }
        
        /// <summary>
        /// ItemId turns into its string through ItemId's implicit operator; Type is the runtime
        /// class name, such as Area for an area.
        /// </summary>
        public ItemDescriptor(IItem item) {
            ItemId = item.ItemId;
            Name = item.Name;
            Type = item.GetType().Name;
        }
 
        public string GetId()
        {
            return ItemId;
            
        }
        
        /// <summary>
        /// Joins type, name and id with underscores, so Area, Box and AREA give Area_Box_AREA;
        /// GetIdV0 leaves out the id part.
        /// </summary>
        public string GetIdV1() {
            return Type + "_" + Name + "_" + ItemId;
        }

        public string GetIdV0() {
            return Type + "_" + Name ;
        }
 
    }
}
