/*
 * Base for name and value entries that each subclass renders through GetValue, with a formatter
 * that joins a list of entries into one line of text.
 */
namespace Talneto.LanraTix.Platform.Core.Objects
{
    using System.Collections.Generic;
    using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
    using UnityEngine;

    public abstract class InformationItem : IInformationItem
    {
        public string Name { get; set; }
        public string PostFix { get; set; }
        public abstract string GetValue();

        /// <summary>
        /// Builds "Name = value" for each entry, adds the postfix when one is set, and separates
        /// entries with ", " but puts none after the last. Unit values are formatted by the unit
        /// service instead of GetValue, so a null service leaves their value blank. An empty list
        /// gives an empty string.
        /// </summary>
        public static string GetInformationFormatted(List<IInformationItem> informationItems, IUnitSystemService unitSystemService)
        {
            string retString = string.Empty;
            int len = informationItems.Count;
            for (int i = 0; i < len; i++)
            {
                var item = informationItems[i];
                retString = retString + item.Name + " = ";

                if (item is IInformationItemUnitValue unitValue)
                {
                    retString += unitValue.GetDisplayString(unitSystemService);
                }
                else
                {
                    retString += item.GetValue();
                }

                if (!string.IsNullOrEmpty(item.PostFix))
                {
                    retString = retString + " " + item.PostFix;
                }

                if (i < len - 1)
                {
                    retString += ", ";
                }
            }

            return retString;
        }
    }
}
