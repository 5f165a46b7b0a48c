// Stand-in for the SQLiteNetExtensions package (not served here): the relationship attributes the models use.
// ManyToMany derives from SQLite.IgnoreAttribute so sqlite-net skips the list column; ForeignKey from IndexedAttribute.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToManyAttribute : SQLite.IgnoreAttribute
    {
        public ManyToManyAttribute(Type intermediateType)
        {
            IntermediateType = intermediateType;
        }

        public Type IntermediateType { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : SQLite.IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
