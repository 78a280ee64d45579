/*
 * Base for model objects: holds an ItemId set once by a protected constructor, along with
 * location, bounding box, color, name, parent and version text. Subclasses extend GetInformation,
 * which starts from an empty list here.
 */
namespace Talneto.LanraTix.Platform.Core.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Geometry;
    using Graphics;
    using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
    using Services.Interfaces;
    using UnityEngine;
    using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;
    
    [DebuggerDisplay("{Name} {ItemId}")]
    public class Item : IItem
    {
        public Vector3 Location { get; set; } = Vector3Ex.Undefined;

        public BoundingBox Box { get; set; } = new BoundingBox();

        public Color Color { get; set; } = Color.WHITE;

        protected Item(ItemId id)
        {
            // A null id throws, so ItemId is never null on a constructed item.
            this.ItemId = id ?? throw new ArgumentNullException(nameof(id));
        }

        public ItemId ItemId { get; }

        public IItem Parent { get; set; }

        public string Name { get; set; }

        public bool IsModelled { get; set; } = false;

        /// <summary>
        /// New scheme for version uses string. E.g. unix time format.
        /// </summary>
        public string Version { get; set; }


        /// <summary>
        /// Some hash made by ES
        /// </summary>
        public string ItemHash { get; set; }


        public virtual List<IInformationItem> GetInformation()
        {
            return new List<IInformationItem>();
        }

        /// <summary>
        /// Version becomes the current UTC time in Unix seconds as text, so two bumps within the
        /// same second give equal versions.
        /// </summary>
        public void BumpVersion()
        {
            Version = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds().ToString();
        }
    }
}
