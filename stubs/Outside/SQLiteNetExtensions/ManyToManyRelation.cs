// Stand-in for the SQLiteNetExtensions package (not served here): a [ManyToMany] property and the columns of
// its join table, found by reflecting over the [ForeignKey] attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal class ManyToManyRelation
    {
        ManyToManyRelation(PropertyInfo property, ManyToManyAttribute attribute, Type childType, TableMapping join, TableMapping.Column originKey, TableMapping.Column childKey)
        {
            Property = property;
            Attribute = attribute;
            ChildType = childType;
            Join = join;
            OriginKey = originKey;
            ChildKey = childKey;
        }

        public PropertyInfo Property { get; }

        public ManyToManyAttribute Attribute { get; }

        public Type ChildType { get; }

        /// <summary>The join table.</summary>
        public TableMapping Join { get; }

        /// <summary>The join column holding the owner's primary key.</summary>
        public TableMapping.Column OriginKey { get; }

        /// <summary>The join column holding the child's primary key.</summary>
        public TableMapping.Column ChildKey { get; }

        public bool Cascades(CascadeOperation operation) => (Attribute.CascadeOperations & operation) == operation;

        /// <summary>The many-to-many relations of a type.</summary>
        public static List<ManyToManyRelation> Of(SQLiteConnection connection, Type type)
        {
            var relations = new List<ManyToManyRelation>();
            foreach (var property in type.GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<ManyToManyAttribute>();
                if (attribute == null)
                {
                    continue;
                }

                var childType = property.PropertyType.IsArray
                    ? property.PropertyType.GetElementType()
                    : property.PropertyType.GenericTypeArguments.Single();
                var keys = attribute.IntermediateType.GetRuntimeProperties()
                    .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<ForeignKeyAttribute>() })
                    .Where(k => k.Attribute != null)
                    .ToList();
                var origin = keys.First(k => k.Attribute.ForeignType.IsAssignableFrom(type));
                var child = keys.First(k => k != origin && k.Attribute.ForeignType.IsAssignableFrom(childType));
                var join = connection.GetMapping(attribute.IntermediateType);
                relations.Add(new ManyToManyRelation(property, attribute, childType, join,
                    join.FindColumnWithPropertyName(origin.Property.Name), join.FindColumnWithPropertyName(child.Property.Name)));
            }

            return relations;
        }

        /// <summary>The children the owner holds; none when the property is null.</summary>
        public IEnumerable<object> Children(object owner)
        {
            return (Property.GetValue(owner) as IEnumerable)?.Cast<object>().Where(c => c != null) ?? Enumerable.Empty<object>();
        }

        /// <summary>Sets the property to the given children, as a list or array of the property's type.</summary>
        public void SetChildren(object owner, List<object> children)
        {
            if (Property.PropertyType.IsArray)
            {
                var array = Array.CreateInstance(ChildType, children.Count);
                for (var i = 0; i < children.Count; i++)
                {
                    array.SetValue(children[i], i);
                }

                Property.SetValue(owner, array);
                return;
            }

            var list = (IList)Activator.CreateInstance(Property.PropertyType);
            foreach (var child in children)
            {
                list.Add(child);
            }

            Property.SetValue(owner, list);
        }

        /// <summary>The primary keys of the owner's children, as the join table holds them.</summary>
        public List<object> ChildKeys(SQLiteConnection connection, object ownerKey)
        {
            var sql = $"SELECT * FROM \"{Join.TableName}\" WHERE \"{OriginKey.Name}\" = ?";
            return connection.Query(Join, sql, ownerKey).Select(row => ChildKey.GetValue(row)).ToList();
        }

        /// <summary>Removes the owner's rows from the join table.</summary>
        public void Unlink(SQLiteConnection connection, object ownerKey)
        {
            connection.Execute($"DELETE FROM \"{Join.TableName}\" WHERE \"{OriginKey.Name}\" = ?", ownerKey);
        }

        /// <summary>Adds one join row linking the owner to a child.</summary>
        public void Link(SQLiteConnection connection, object ownerKey, object childKey)
        {
            var row = Activator.CreateInstance(Join.MappedType);
            OriginKey.SetValue(row, ownerKey);
            ChildKey.SetValue(row, childKey);
            connection.Insert(row, Join.MappedType);
        }
    }
}
