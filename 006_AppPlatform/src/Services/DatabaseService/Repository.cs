/*
 * Reads and writes entities of any type through SQLite, using connections from the ISqliteStorage
 * resolved in the constructor and running most calls through its AttemptAndRetry. Synchronous
 * methods use the SQLiteNetExtensions calls that can follow child relations, and they lock the
 * connection around writes. Asynchronous methods use plain sqlite-net calls without children.
 * Save, Get, GetAll and GetAsync swallow every exception; SaveAll, GetSpecificProperties and
 * ClearTables swallow only SQLiteException; the rest let errors reach the caller.
 */
using App.Platform.Ioc;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace App.Platform.Services.DatabaseService
{
    [Provides(typeof(IRepository))]
    public class Repository : IRepository
    {
        readonly ISqliteStorage _sqlite;

        public Repository()
        {
            _sqlite = Resolver.Resolve<ISqliteStorage>();
        }

        #region Synchronous Methods

        /// <summary>
        /// With recurcive true, related child objects are written too. Any exception is discarded,
        /// including one from getting the connection, so the caller cannot tell whether the entity
        /// was saved.
        /// </summary>
        public void Save<T>(T entity, bool recurcive = false) where T : new()
        {
            try
            {
                var connection = _sqlite.GetSafeConnection<T>();
                // The save runs as a transaction on the shared connection, so it holds the
                // connection's lock: two saves from different threads would otherwise interleave
                // their savepoints and can leave a transaction open that nothing commits.
                using (connection.Lock())
                    _sqlite.AttemptAndRetry(() => connection.InsertOrReplaceWithChildren(entity, recurcive));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the whole list in one extension call under the same lock as Save, but catches
        /// only SQLiteException.
        /// </summary>
        public void SaveAll<T>(IList<T> models, bool recurcive = false) where T : new()
        {
            try
            {
                var connection = _sqlite.GetSafeConnection<T>();
                using (connection.Lock())
                    _sqlite.AttemptAndRetry(() => connection.InsertOrReplaceAllWithChildren(models, recurcive));
            }
            catch (SQLiteException)
            {
            }
        }

        public void DeleteAll<T>(bool recursive = false) where T : new()
        {
            var connection = _sqlite.GetSafeConnection<T>();

            if (recursive)
            {
                // Loading every row with its children and deleting them with the recursive flag
                // removes the children too. One lock spans both steps, so no write can land
                // between the read and the delete.
                using (connection.Lock())
                    _sqlite.AttemptAndRetry(() =>
                    {
                        var all = connection.GetAllWithChildren<T>(null, true);
                        connection.DeleteAll(all, true);
                    });
            }
            else
            {
                // Without recursive, sqlite-net empties only T's own table.
                _sqlite.AttemptAndRetry(() => connection.DeleteAll<T>());
            }
        }

        /// <summary>
        /// Returns the first matching row, or default when none matches. Nothing is caught here, so
        /// database errors propagate.
        /// </summary>
        public T Find<T>(Expression<Func<T, bool>> filter) where T : new()
        {
            var connection = _sqlite.GetSafeConnection<T>();
            return _sqlite.AttemptAndRetry(() => connection.Find<T>(filter));
        }

        /// <summary>
        /// Returns default(T) on any exception, and a key with no row also ends up here, so a miss
        /// and a failure look the same to the caller.
        /// </summary>
        public T Get<T>(object pk, bool recurcive = false) where T : new()
        {
            try
            {
                var connection = _sqlite.GetSafeConnection<T>();
                return _sqlite.AttemptAndRetry(() => connection.GetWithChildren<T>(pk, recurcive));
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// A null filter reads the whole table. Any failure yields a new empty list, never null.
        /// </summary>
        public List<T> GetAll<T>(Expression<Func<T, bool>> filter = null, bool recurcive = false) where T : new()
        {
            try
            {
                var connection = _sqlite.GetSafeConnection<T>();
                return _sqlite.AttemptAndRetry(() => connection.GetAllWithChildren<T>(filter, recurcive));
            }
            catch (Exception)
            {
            }

            return new List<T>();
        }

        #endregion

        #region Asynchronouse Methods

        public async Task<int> SaveAsync<T>(T entity) where T : new()
        {
            var connection = await _sqlite.GetSafeConnectionAsync<T>();
            return await _sqlite.AttemptAndRetry(() =>
                    connection.InsertOrReplaceAsync(entity))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// "OR REPLACE" overwrites rows whose key already exists, and true runs the whole list in
        /// one transaction.
        /// </summary>
        public async Task<int> SaveAllAsync<T>(IList<T> models) where T : new()
        {
            var connection = await _sqlite.GetSafeConnectionAsync<T>();
            return await _sqlite.AttemptAndRetry(() =>
                    connection.InsertAllAsync(models, "OR REPLACE", true))
                .ConfigureAwait(false);
        }

        public async Task<int> DeleteAsync<T>(object primaryKey)
        {
            var connection = await _sqlite.GetSafeConnectionAsync<T>();
            return await _sqlite.AttemptAndRetry(() => connection.DeleteAsync<T>(primaryKey))
                .ConfigureAwait(false);
        }

        public async Task<int> DeleteAllAsync<T>() where T : new()
        {
            var connection = await _sqlite.GetSafeConnectionAsync<T>();
            return await _sqlite.AttemptAndRetry(() => connection.DeleteAllAsync<T>())
                .ConfigureAwait(false);
        }

        public async Task<T> GetAsync<T>(object pk) where T : new()
        {
            try
            {
                var connection = await _sqlite.GetSafeConnectionAsync<T>();
                return await _sqlite.AttemptAndRetry(() => connection.GetAsync<T>(pk))
                    .ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        public async Task<List<T>> GetAllAsync<T>() where T : new()
        {
            var connection = await _sqlite.GetSafeConnectionAsync<T>();
            return await _sqlite.AttemptAndRetry(() => connection.Table<T>().ToListAsync())
                .ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Uses the synchronous connection rather than the per-type safe connection.
        /// </summary>
        public bool IsExist<T>() where T : new()
        {
            return SqliteExtension.TableIsExist(_sqlite.SynchronousConnection, typeof(T));
        }

        /// <summary>
        /// where is placed verbatim after WHERE, so it must be a complete SQL condition. For T
        /// named Person with no [Table] attribute, columns Id and Name and where "Id = 3", the
        /// query is SELECT Id, Name From Person where Id = 3. FindWithQuery then returns the first
        /// row with only those columns filled.
        /// </summary>
        public T GetSpecificProperties<T>(string where, params string[] columnNames) where T : new()
        {
            try
            {
                var connection = _sqlite.SynchronousConnection;
                using (connection.Lock())
                {
                    var tableAtr = typeof(T).GetCustomAttribute<TableAttribute>();
                    var tableName = tableAtr == null ? typeof(T).Name : tableAtr.Name;
                    var selectArg = columnNames == null || columnNames.Length == 0 ? "*" : string.Join(", ", columnNames);
                    var query = $"SELECT {selectArg} From {tableName} where {where}";
                    return connection.FindWithQuery<T>(query);
                }
            }
            catch (SQLiteException)
            {
            }

            return default(T);
        }

        /// <summary>
        /// With no types given, every type in TypeMappings is cleared. A SQLiteException ends the
        /// loop and the rows counted so far are returned: for tables of 5, 2 and 4 rows where the
        /// third fails, the result is 7.
        /// </summary>
        public int ClearTables(params Type[] tables)
        {
            var deleted = 0;
            try
            {
                var connection = _sqlite.SynchronousConnection;

                if (tables.Length == 0)
                {
                    tables = _sqlite.TypeMappings;
                }

                for (int i = 0; i < tables.Length; i++)
                {
                    var type = tables[i];
                    var tableMapping = connection.GetMapping(type);
                    deleted = deleted + connection.DeleteAll(tableMapping);
                }
            }
            catch (SQLiteException)
            {
            }

            return deleted;
        }
    }
}
