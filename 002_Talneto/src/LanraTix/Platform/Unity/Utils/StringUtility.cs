/*
 * Turns an ISO-style timestamp string into a date with slashes and, optionally, a 12-hour time.
 */
using System;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public static class StringUtility
    {
        /// <summary>
        /// Formats the project date string and returns it.
        /// </summary>
        /// <param name="projectDate">The project date string.</param>
        /// <returns></returns>
        public static string FormatProjectDate(string projectDate, bool includeTime = true)
        {
            // Stays null for null or empty input.
            string result = null;

            if (!string.IsNullOrEmpty(projectDate))
            {
                // Expects a 'T' between date and time; without one, indexing the second part
                // throws. Only hours and minutes are parsed, so T14:30:45 gives "02:30 PM", with a
                // culture-dependent AM/PM marker.
                string[] splitDate = projectDate?.Split('T');
                string date = splitDate[0];
                string time = splitDate[1];

                date = date.Replace('-', '/');

                string[] splitTime = time.Split(':');
                TimeSpan timeSpan = new TimeSpan(Int32.Parse(splitTime[0]), Int32.Parse(splitTime[1]), 0);

                DateTime today = DateTime.Today;

                DateTime TimevalueTime = today.Add(timeSpan);
                string timeStr = TimevalueTime.ToString("hh:mm tt");
                result = includeTime ? date + "  " + timeStr : date;
            }
            
            return result;
        }
    }
}
