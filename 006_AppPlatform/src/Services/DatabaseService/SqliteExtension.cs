/*
 * Adds helper extension methods to sqlite-net connections. The delete, insert and synchronous
 * table-check helpers take one static lock, so calls through them are serialized across every
 * connection in the process, while the read helpers and the async table check run without it.
 * TryTable compiles any predicate to a delegate, so the whole table is read and then filtered in
 * memory.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace App.Platform.Services.DatabaseService
{
    /// <summary>
    /// Static object to lock database connection
    /// </summary>
    /// <inheritdoc/>
    public static class SqliteExtension
    {
        /// <inheritdoc cref="Find{T}(Expression{Func{T, bool}})" />
        public static T TryGet<T>(this SQLiteConnection db, Expression<System.Func<T, bool>> predicate) where T : new() => db.Find(predicate);

        /// <inheritdoc cref="Find{T}(Expression{Func{T, bool}})" />
        public static List<T> TryTable<T>(this SQLiteConnection db, Expression<System.Func<T, bool>> predicate = null) where T : new() => db.Let(it => predicate == null
                ? it.Table<T>().ToList()
                : it.Table<T>().Where(predicate.Compile()).ToList());

        /// <inheritdoc cref="DeleteAll{T}" />
        public static int TryDeleteAll<T>(this SQLiteConnection db)
        {
            lock (Locker)
            {
                return db.DeleteAll<T>();
            }
        }

        /// <inheritdoc cref="Delete(object)" />
        public static int TryDelete(this SQLiteConnection db, object entity)
        {
            lock (Locker)
            {
                return db.Delete(entity);
            }
        }

        /// <inheritdoc cref="Delete{T}" />
        public static int TryDelete<T>(this SQLiteConnection db, int id)
        {
            lock (Locker)
            {
                // Deletes the row of T whose primary key equals id and returns the number of rows
                // removed.
                return db.Delete<T>(id);
            }
        }

        /// <inheritdoc cref="InsertAll" />
        public static int TryInsertAll<T>(this SQLiteConnection db, IEnumerable<T> entities, string extra)
        {
            lock (Locker)
            {
                // extra is passed to InsertAll unchanged; the result is the number of rows
                // inserted.
                return db.InsertAll(entities, extra);
            }
        }

        /// <inheritdoc cref="InsertOrReplace" />
        public static int TryInsertOrReplace<T>(this SQLiteConnection db, T entity)
        {
            lock (Locker)
            {
                return db.InsertOrReplace(entity);
            }
        }

        /// <inheritdoc cref="GetTableInfo" />
        public static async Task<bool> TableIsExist(this SQLiteAsyncConnection connection, string tableName)
        {
            try
            {
                var result = await connection.GetTableInfoAsync(tableName);

                // A missing table yields no column info, so an empty list means it does not exist;
                // any exception is also reported as false.
                return result.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <inheritdoc cref="GetTableInfo" />
        public static bool TableIsExist(this SQLiteConnectionWithLock connection, System.Type tableType)
        {
            lock (Locker)
            {
                try
                {
                    // Uses the name from a TableAttribute when the type has one, e.g. a class Foo
                    // marked with table name "foos" is checked as "foos"; otherwise the class name
                    // itself is used.
                    var mapper = tableType.GetTypeInfo().GetCustomAttribute<TableAttribute>();

                    return mapper != null
                        ? connection.GetTableInfo(mapper.Name).Count > 0
                        : connection.GetTableInfo(tableType.Name).Count > 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the block on the value and returns its result.
        /// </summary>
        private static TResult Let<T, TResult>(this T value, System.Func<T, TResult> block) => block(value);

        /// <summary>
        /// Shared by all the locking helpers above, whichever connection they are called on.
        /// </summary>
        private static readonly object Locker = new object();
    }
}
