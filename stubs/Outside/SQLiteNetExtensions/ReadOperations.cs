// Stand-in for the SQLiteNetExtensions package (not served here): reading rows with their many-to-many
// children, done with sqlite-net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The row with the primary key and its linked children; throws when there is no such row. With recursive,
        /// children of cascading relations come with their own children.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection connection, object primaryKey, bool recursive = false) where T : new()
        {
            var element = connection.Get<T>(primaryKey);
            LoadChildren(connection, element, recursive, new HashSet<object>(ReferenceEqualityComparer.Instance));
            return element;
        }

        /// <summary>The rows that match the filter (all rows when null), each with its linked children.</summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection connection, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = connection.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            var loaded = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var element in elements)
            {
                LoadChildren(connection, element, recursive, loaded);
            }

            return elements;
        }

        static void LoadChildren(SQLiteConnection connection, object element, bool recursive, HashSet<object> loaded)
        {
            if (!loaded.Add(element))
            {
                return;
            }

            var type = element.GetType();
            var key = connection.GetMapping(type).PK.GetValue(element);
            foreach (var relation in ManyToManyRelation.Of(connection, type))
            {
                var childMapping = connection.GetMapping(relation.ChildType);
                var children = relation.ChildKeys(connection, key)
                    .Select(childKey => connection.Find(childKey, childMapping))
                    .Where(child => child != null)
                    .ToList();
                relation.SetChildren(element, children);

                if (recursive && relation.Cascades(CascadeOperation.CascadeRead))
                {
                    children.ForEach(child => LoadChildren(connection, child, true, loaded));
                }
            }
        }
    }
}
