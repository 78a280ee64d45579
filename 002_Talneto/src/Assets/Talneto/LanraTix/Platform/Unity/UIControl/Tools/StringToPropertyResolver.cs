using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    /// <summary>
    /// Converts between a set of strings and one '|'-separated string; values must not contain '|'
    /// or they split apart on the way back.
    /// </summary>
    public class StringToPropertyResolver
    {
        public string PropertyAsString<T>(IEnumerable<T> propertyList, Func<T,string> propertyToString)
        {
            var propertyString = string.Join("|", propertyList.Select(propertyToString));
            if (string.IsNullOrEmpty(propertyString))
            {
                propertyString = string.Empty;
            }
            return propertyString;
        }

        public HashSet<string> GetPropertyValue(string itemsString)
        {
            var resultString = new string[0];
            //Only Split if we have some stuff to split, otherwise we always have a "EmptyArray" element 
            if (string.IsNullOrEmpty(itemsString) == false)
            {
                // Empty parts from "a||b" or a trailing '|' are dropped, and duplicates collapse
                // in the set.
                resultString = itemsString.Split('|');
            }
            HashSet<string> propertyList = new HashSet<string>(); //string.Split can produce empty/null strings. check against those as well
            foreach (var partialString in resultString)
            {
                if (string.IsNullOrEmpty(partialString) == false)
                {
                    propertyList.Add(partialString);
                }
            }
            return propertyList;
        }
    }
}
