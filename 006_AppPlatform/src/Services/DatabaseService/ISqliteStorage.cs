using System;
using System.Threading.Tasks;
using SQLite;

namespace App.Platform.Services.DatabaseService
{
    /// <summary>
    /// The app's local database: its connections, set-up and retries on a busy database.
    /// </summary>
    public interface ISqliteStorage
    {
        /// <summary>
        /// The connection for plain SQL and table mappings.
        /// </summary>
        SQLiteConnectionWithLock SynchronousConnection { get; }

        /// <summary>
        /// Every [Table] type of the app's assemblies.
        /// </summary>
        Type[] TypeMappings { get; }

        ValueTask<SQLiteAsyncConnection> GetSafeConnectionAsync<T>();

        SQLiteConnectionWithLock GetSafeConnection<T>();

        void Initialize();

        Task<T> AttemptAndRetry<T>(Func<Task<T>> action, int numRetries = 10);

        T AttemptAndRetry<T>(Func<T> action, int numRetries = 10);

        void AttemptAndRetry(Action action, int numRetries = 10);
    }
}
