/*
 * A composite key over an array of values, used to match rows by several columns at once. Hashing
 * and equality walk the elements in order, so two separate arrays with equal values match.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CMS.DataPersistence.SQL.Sqlkata
{
    readonly struct DynamicRowKey : IEquatable<DynamicRowKey>
    {
        /// <summary>
        /// The array is stored as given, so changing its elements after the key is placed in a hash
        /// table changes the key's hash.
        /// </summary>
        public readonly object[] Keys;

        public DynamicRowKey(object[] keys)
        {
            Keys = keys ?? throw new ArgumentNullException(nameof(keys));
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            for (int i = 0; i < this.Keys.Length; i++)
            {
                hash.Add(this.Keys[i]);
            }
            return hash.ToHashCode();
        }

        public override bool Equals([NotNullWhen(true)] object obj)
        {
            if (obj is DynamicRowKey other)
            {
                return Equals(other);
            }
            return false;
        }

        public bool Equals(DynamicRowKey other)
        {
            // This compares length and each element with default equality, so [1,2] equals a
            // separate [1,2] but not [2,1].
            return other.Keys.AsSpan().SequenceEqual(this.Keys);
        }
    }


}
