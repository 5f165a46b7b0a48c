// Stand-in for the SQLiteNetExtensions package (not served here): saving and deleting rows with their
// many-to-many children, done with sqlite-net.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// Saves and deletes rows through sqlite-net, following only many-to-many relations: a save
    /// replaces the owner's join rows with links to the children it holds, and reference sets stop
    /// any object being visited twice. In this stub other relation kinds are left alone, unlike
    /// SQLiteNetExtensions, which also follows one-to-one, one-to-many and many-to-one relations.
    /// </summary>
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts or replaces the row and links it to the children it holds, in place of its old links. With
        /// recursive, children of cascading relations are saved first, with their own children.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection connection, object element, bool recursive = false)
        {
            connection.RunInTransaction(() => Save(connection, element, recursive, new HashSet<object>(ReferenceEqualityComparer.Instance)));
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection connection, IEnumerable elements, bool recursive = false)
        {
            var saved = new HashSet<object>(ReferenceEqualityComparer.Instance);
            connection.RunInTransaction(() =>
            {
                foreach (var element in elements)
                {
                    Save(connection, element, recursive, saved);
                }
            });
        }

        /// <summary>
        /// Deletes the rows and their links. With recursive, children of cascading relations are deleted too.
        /// </summary>
        public static void DeleteAll(this SQLiteConnection connection, IEnumerable objects, bool recursive = false)
        {
            var deleted = new HashSet<object>(ReferenceEqualityComparer.Instance);
            connection.RunInTransaction(() =>
            {
                foreach (var element in objects)
                {
                    Delete(connection, element, recursive, deleted);
                }
            });
        }

        static void Save(SQLiteConnection connection, object element, bool recursive, HashSet<object> saved)
        {
            if (element == null || !saved.Add(element))
            {
                return;
            }

            var type = element.GetType();
            connection.InsertOrReplace(element, type);
            var key = connection.GetMapping(type).PK?.GetValue(element);

            foreach (var relation in ManyToManyRelation.Of(connection, type))
            {
                var children = relation.Children(element).ToList();
                if (recursive && relation.Cascades(CascadeOperation.CascadeInsert))
                {
                    children.ForEach(child => Save(connection, child, true, saved));
                }

                var childMapping = connection.GetMapping(relation.ChildType);
                relation.Unlink(connection, key);
                foreach (var child in children)
                {
                    relation.Link(connection, key, childMapping.PK.GetValue(child));
                }
            }
        }

        static void Delete(SQLiteConnection connection, object element, bool recursive, HashSet<object> deleted)
        {
            if (element == null || !deleted.Add(element))
            {
                return;
            }

            var type = element.GetType();
            var key = connection.GetMapping(type).PK?.GetValue(element);
            foreach (var relation in ManyToManyRelation.Of(connection, type))
            {
                if (recursive && relation.Cascades(CascadeOperation.CascadeDelete))
                {
                    foreach (var child in relation.Children(element).ToList())
                    {
                        Delete(connection, child, true, deleted);
                    }
                }

                relation.Unlink(connection, key);
            }

            connection.Delete(element);
        }
    }
}
