using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// Unique id for Items.
    /// </summary>
    [DebuggerDisplay("{m_id}")]
    public sealed class ItemId : IEquatable<ItemId>
    {
        private readonly string m_id;

        /// <summary>
        /// Create a new ItemId with the given id string.
        /// </summary>
        /// <param name="id">String unique id.</param>
        /// <exception cref="ArgumentNullException">When id is null.</exception>
        public ItemId([NotNull] string id)
        {
            // A null, empty or whitespace string is rejected, so every ItemId holds some text.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            this.m_id = id;
        }

        /// <summary>
        /// Create a new ItemId with the given guid.
        /// </summary>
        /// <param name="guid">Guid.</param>
        private ItemId(Guid guid) : this(guid.ToString("N"))
        {
        }

        /// <summary>
        /// Returns an empty, new ItemId.
        /// </summary>
        public static ItemId Empty { get; } = new ItemId(Guid.Empty);

        ///<see cref="ToString"/>
        public static implicit operator string(ItemId id)
        {
            // We need to cast the input to object because otherwise the operator == would be called which would be an infinite loop.
            if ((object)id == null)
            {
                return null;
            }
            return id.ToString();
        }

        /// <summary>
        /// Convert a given string to an ItemId.
        /// </summary>
        /// <param name="id">String id.</param>
        public static implicit operator ItemId(string id)
        {
            // Any string converts implicitly; null or whitespace throws.
            return new ItemId(id);
        }

        public static bool operator ==(ItemId a, ItemId b)
        {
            // Calls the static object.Equals, which handles null on either side before calling the
            // override.
            return Equals(a, b);
        }

        public static bool operator !=(ItemId a, ItemId b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// Create a new ItemId with a unique GUID id.
        /// </summary>
        /// <returns>Unique ItemId.</returns>
        public static ItemId NewItemId()
        {
            return new ItemId(Guid.NewGuid());
        }

        ///<see cref="Object.ToString"/>
        public override string ToString()
        {
            return this.m_id;
        }

        ///<see cref="Object.GetHashCode"/>
        public override int GetHashCode()
        {
            return this.m_id.GetHashCode();
        }

        ///<see cref="IEquatable{ItemId}.Equals"/>
        public bool Equals(ItemId other)
        {
            // The cast selects the == operator, which goes back through object.Equals; a null
            // argument gives false there before it would recurse.
            if (other == (ItemId)null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Comparison is ordinal and case-sensitive, matching the string hash code.
            return Equals(this.m_id, other.m_id);
        }

        ///<see cref="Object.Equals"/>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || this.Equals(obj as ItemId);
        }
    }
}
