/*
 * An immutable pair of id and name strings with value equality, so it can serve as a key in sets
 * or dictionaries. Equals, GetHashCode and both operators compare the two strings together.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CMS.DataPersistence.SQL
{

    public readonly struct MigratorField : IEquatable<MigratorField>
    {
        public MigratorField(string id, string name)
        {
            // A constructed value never holds null, but default(MigratorField) skips the
            // constructor and has both properties null.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Id { get; }

        public string Name { get; }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal values always give equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(this.Id, this.Name);
        }

        public override bool Equals([NotNullWhen(true)] object obj)
        {
            if (obj is MigratorField other)
            {
                return this.Equals(other);
            }
            return false;
        }

        public bool Equals(MigratorField other)
        {
            // String == is ordinal and case-sensitive, so a Name of "Title" does not equal
            // "title".
            return other.Id == this.Id && other.Name == this.Name;
        }

        public override string ToString()
        {
            // For Id "1" and Name "Title" this prints {Id:1, Name:Title}.
            return $"{{Id:{this.Id}, Name:{this.Name}}}";
        }

        public static bool operator ==(MigratorField left, MigratorField right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(MigratorField left, MigratorField right)
        {
            return !(left == right);
        }
    }

}
