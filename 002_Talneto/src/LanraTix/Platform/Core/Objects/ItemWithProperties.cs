/*
 * Item that owns an ordered list of properties, setting each property's Parent on add and clearing
 * it on remove. When an added property belongs to a series, the statistics range of every property
 * in that series widens to their combined minimum and maximum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    public class ItemWithProperties : Item, IPropertyProvider
    {
        private readonly List<IProperty> m_properties = new List<IProperty>();

        protected ItemWithProperties(ItemId id) : base(id)
        {
        }

        #region public methods and properties

        public IEnumerable<IProperty> Properties => m_properties;

        /// <summary>
        /// The property is added before the sync so its own range counts toward the series range.
        /// </summary>
        public void AddProperty(IProperty property)
        {
            property.Parent = this;
            m_properties.Add(property);     
            
            SyncPropertyStatisticsForSeries(property);

        }

        /// <summary>
        /// Gets the Statistics and syncs all properties in the series
        /// </summary>
        /// <param name="property"></param>
        private void SyncPropertyStatisticsForSeries(IProperty property)
        {
            if (property.Series == null)
            {
                return;
            }

            // Series are matched with ==; a single match means the new property is alone in its
            // series and nothing needs syncing.
            var properties = m_properties.Where(x => x.Series == property.Series).ToArray();

            if (properties.Length == 1)
                return; //no statistics to sync.

            // Sentinels far outside normal values, so the first property replaces both. With
            // ranges 2 to 8 and 5 to 12, every member ends up at 2 to 12.
            var newPMin = 1e30;
            var newPMax = -1e30;

            foreach (var p in properties)
            {
                newPMin = global::System.Math.Min(newPMin, p.Accessor.Statistics.PMin);
                newPMax =   global::System.Math.Max(newPMax,  p.Accessor.Statistics.PMax);
            }

            foreach (var p in properties)
            {
                // Ranges only widen here, and RemoveProperty does not narrow the ranges of the
                // remaining members.
                p.Accessor.Statistics.PMin = (float)newPMin;
                p.Accessor.Statistics.PMax = (float)newPMax;
            }

            

        }

        public void RemoveProperty(IProperty property)
        {
            property.Parent = null;
            m_properties.Remove(property);
        }

        public void ClearProperties()
        {
            foreach (var property in m_properties)
            {
                property.Parent = null;
            }
            
            m_properties.Clear();
        }
        
        /// <summary>
        /// Linear search that returns the index of the first exact name match, or -1.
        /// </summary>
        public int GetPropertyIndex(string propertyName)
        {
            for (var i = 0; i < m_properties.Count; i++)
            {
                if (m_properties[i].Name == propertyName)
                {
                    return i;
                }
            }

            return -1;
        }
        
        public IProperty GetProperty(string name)
        {
            // The name None means no property and always yields null; any other name returns the
            // first match, or null if none matches.
            if (name == "None")
            {
                return null;
            }
                
            return m_properties.FirstOrDefault(x =>x.Name == name);
        }
        
        /// <summary>
        /// Virtual so subclasses can supply the values another way; here the property's accessor
        /// provides them.
        /// </summary>
        public virtual async Task<float[]> GetPropertyValues(IProperty property)
        {
            return await property.Accessor.GetValues();
        }


        #endregion
    }
}
