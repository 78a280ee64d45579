using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure
{
    /// <summary>
    /// Defines a lanraTix server/deployment.
    /// </summary>
    [Serializable]
    public sealed class LanraTixServer
    {
        [SerializeField]
        private string name;

        [SerializeField]
        private string url;

        [SerializeField]
        private string location;

        [SerializeField]
        private bool isTest;

        [SerializeField]
        private bool enabled;

        [SerializeField]
        private string timeZone;

        /// <summary>
        /// Sort key for listing servers; lower values presumably come first, though that ordering
        /// happens elsewhere.
        /// </summary>
        [SerializeField]
        private int order;

        /// <summary>
        /// Gets or sets the display name of this server.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the url of the lanraTix Team Cloud for this server.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Gets or sets the location of this server.
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this server is a test server.
        /// </summary>
        public bool IsTest
        {
            get { return isTest; }
            set { isTest = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this server is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets or sets a string which represents the time zone of this server.
        /// </summary>
        public string TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; }
        }

        /// <summary>
        /// Gets or sets an integer that indicates the list order of this server.
        /// </summary>
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
    }
}
