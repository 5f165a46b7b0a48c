/*
 * Owns the app's SQLite database file and its two lazily opened connections, one async and one
 * synchronous with locking. Initialize first moves a database from an older location into place.
 * It then reads the stored schema version, runs the legacy, pre-migration and embedded SQL script
 * steps as needed, stamps the new version, and finally creates tables for every exported type
 * marked with TableAttribute. The GetSafeConnection methods create a single type's table on
 * demand, and AttemptAndRetry wraps work in a Polly retry on SQLiteException.
 */
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Utils;
using Polly;
using SQLite;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using FileUtils = System.IO.File;
using StreamReader = System.IO.StreamReader;
using Path = System.IO.Path;
using HashEntity = App.Platform.h<int, string>;
using AppDomain = App.Platform.Forms.AppDomain;

namespace App.Platform.Services.DatabaseService
{
    /// <inheritdoc cref="ISqliteStorage"/>
    [Provides(typeof(ISqliteStorage), Singleton = true)]
    public class SqliteStorage : ISqliteStorage
    {
        private static readonly string SQL_FILENAME = "storage.db3";

        private static readonly string DatabasePath = Path.Combine(FileSystem.AppDataDirectory, SQL_FILENAME);

        private readonly AppDomain _appDomain;

        /// <summary>
        /// Both connections open the same file, and nothing is opened until the first property
        /// access, which lets ConfigureDatabase move the file before it is used.
        /// </summary>
        private readonly Lazy<SQLiteAsyncConnection> _databaseAsyncConnectionHolder = new Lazy<SQLiteAsyncConnection>(() =>
            new SQLiteAsyncConnection(DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true));

        private readonly Lazy<SQLiteConnectionWithLock> _databaseConnectionHolder = new Lazy<SQLiteConnectionWithLock>(() =>
            new SQLiteConnectionWithLock(new SQLiteConnectionString(DatabasePath,
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache,
                true,
                dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff",
                storeTimeSpanAsTicks: true)));

        /// <inheritdoc cref="ISqliteStorage.DatabaseVersion"/>
        protected virtual int DatabaseVersion => 0;

        /// <inheritdoc cref="ISqliteStorage.AsyncConnection"/>
        public SQLiteAsyncConnection AsyncConnection => _databaseAsyncConnectionHolder.Value;

        /// <inheritdoc cref="ISqliteStorage.SynchronousConnection"/>
        public SQLiteConnectionWithLock SynchronousConnection => _databaseConnectionHolder.Value;

        /// <inheritdoc cref="ISqliteStorage.TypeMappings"/>
        public Type[] TypeMappings { get; private set; }

        /// <inheritdoc cref="SqliteStorage"/>
        public SqliteStorage(AppDomain appDomain) => _appDomain = appDomain;

        /// <summary>
        /// Make sure that the table for <typeparamref name="T"/> is created before using its async connection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public async ValueTask<SQLiteAsyncConnection> GetSafeConnectionAsync<T>()
        {
            // TableMappings holds the types this connection has already mapped, so the table is
            // created only on the first request for a new T; creating it also maps T, so later
            // calls skip this branch.
            if (AsyncConnection.TableMappings.All(x => x.MappedType != typeof(T)))
            {
                await AsyncConnection.EnableWriteAheadLoggingAsync().ConfigureAwait(false);

                await AsyncConnection.CreateTablesAsync(CreateFlags.None, typeof(T)).ConfigureAwait(false);
            }

            return AsyncConnection;
        }

        /// <summary>
        /// Make sure that the table for <typeparamref name="T"/> is created before using its grounded connection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public SQLiteConnectionWithLock GetSafeConnection<T>()
        {
            if (SynchronousConnection.TableMappings.All(x => x.MappedType != typeof(T)))
            {
                SynchronousConnection.EnableWriteAheadLogging();

                SynchronousConnection.CreateTables(CreateFlags.None, typeof(T));
            }

            return SynchronousConnection;
        }

        /// <summary>
        /// Creates database and executes migrations if needed
        /// </summary>
        public void Initialize()
        {
            ConfigureDatabase();

            InitializeMigration();
        }

        private void ConfigureDatabase()
        {
            var oldPath = Resolver.Resolve<IFileUtils>().PersonalFolderPath;

            // Moves the file only when the old path differs and exists. This runs before
            // InitializeMigration touches a connection, because opening one with the Create flag
            // would already place a file at the target path.
            if (oldPath != DatabasePath && FileUtils.Exists(oldPath))
            {
                FileUtils.Move(oldPath, DatabasePath);
            }
        }

        /// <inheritdoc cref="ISqliteStorage.AttemptAndRetry{T}(Func{Task{T}}, int)" />
        public Task<T> AttemptAndRetry<T>(System.Func<Task<T>> action, int numRetries = 10) =>
            Policy.Handle<SQLiteException>().WaitAndRetryAsync(numRetries, PollyRetryAttempt)
                .ExecuteAsync(action);

        /// <inheritdoc cref="ISqliteStorage.AttemptAndRetry{T}(Func{T}, int)" />
        public T AttemptAndRetry<T>(System.Func<T> action, int numRetries = 10) =>
            Policy.Handle<SQLiteException>().WaitAndRetry(numRetries, PollyRetryAttempt)
                .Execute(action);

        /// <inheritdoc cref="ISqliteStorage.AttemptAndRetry(Action, int)" />
        public void AttemptAndRetry(Action action, int numRetries = 10) =>
            Policy.Handle<SQLiteException>().WaitAndRetry(numRetries, PollyRetryAttempt)
                .Execute(action);

        /// <summary>
        /// The wait doubles with each attempt: retries 1, 2 and 3 wait 2, 4 and 8 ms, and the
        /// default of 10 retries waits up to 1024 ms, about 2 s in total.
        /// </summary>
        private TimeSpan PollyRetryAttempt(int attemptNumber) => TimeSpan.FromMilliseconds(Math.Pow(2, attemptNumber));

        /// <inheritdoc cref="ISqliteStorage.MigrateDataFromLegacyDb" />
        protected virtual Task MigrateDataFromLegacyDb() => Task.FromResult(false);

        /// <inheritdoc cref="ISqliteStorage.PreMigration" />
        protected virtual Task PreMigration() => Task.FromResult(false);

        /// <inheritdoc cref="ISqliteStorage.PostMigration" />
        protected virtual Task PostMigration() => Task.FromResult(false);

        private async void InitializeMigration()
        {
            // user_version is 0 for a file never stamped, which the checks below treat as either a
            // new or a legacy database.
            var version = SynchronousConnection.ExecuteScalar<int>("PRAGMA user_version");

            // This counts all tables in the sqlite DB except set ignored tables
            var numTables = SynchronousConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name != 'android_metadata' AND name != 'sqlite_sequence';");

            // If no version and no tables this is the first time the database has been instantiated
            if (version == 0 && numTables == 0)
            {
                // Stamps a fresh database straight to the current version. The locals version and
                // numTables stay 0, so the legacy and script steps below are skipped.
                SynchronousConnection.ExecuteScalar<int>($"PRAGMA user_version = {DatabaseVersion}");
            }

            if (version == 0 && numTables > 0)
            {
                // A populated but unversioned database gets legacy migration first, and then also
                // falls into the script step below whenever DatabaseVersion is above 0.
                await MigrateDataFromLegacyDb();
            }

            if (version < DatabaseVersion && numTables > 0)
            {
                await PreMigration();

                // Migration scripts to run: changes table or column names...etc
                var migrationFiles = GetMigrationFiles(_appDomain.BaseAssembly)

                    .Select(f => new HashEntity(int.TryParse(Regex.Match(f, "\\d+").Value, out var v) ? v : 0, f))

                    .OrderBy(x => x.SqlVersion);

                // Each script's number is the first run of digits in its resource name. Trace:
                // stored version 2 with scripts numbered 1, 2 and 3 skips 1 and 2 and runs only 3;
                // a name with no digits gets 0 and is skipped for any stored version of 0 or more.
                foreach (var migrationFile in migrationFiles)
                {
                    if (migrationFile.SqlVersion <= version)
                    {
                        continue;
                    }

                    var sqlQueries = GetSqlQueries(ReadFileFromAssets(_appDomain.BaseAssembly, migrationFile.Path));

                    foreach (var sqlQuery in sqlQueries)
                    {
                        try
                        {
                            // A statement that fails is ignored, so the scripts must be safe to
                            // run again over a partly applied schema. user_version is updated
                            // once all scripts and PostMigration have run.
                            SynchronousConnection.Execute(sqlQuery);
                        }
                        catch (SQLiteException)
                        {
                            // Continue to next query...
                        }
                    }
                }

                await PostMigration();

                // Stamped only after every script and PostMigration have run, so a failure that
                // stops before here leaves the old version for the next start.
                SynchronousConnection.ExecuteScalar<int>($"PRAGMA user_version = {DatabaseVersion}");
            }

            // Runs on every start after any migration, so tables for all TableAttribute types,
            // including newly added ones, are created against the updated schema.
            TypeMappings = _appDomain.AppAssemblies
                .SelectMany(assembly => assembly.ExportedTypes
                    .Where(t => t.GetTypeInfo().CustomAttributes
                        .Any(cad => cad.AttributeType == typeof(TableAttribute)))).ToArray();

            SynchronousConnection.CreateTables(CreateFlags.None, TypeMappings);
        }

        private static string[] GetMigrationFiles(Assembly baseAssembly)
        {
            // The assembly's simple name, e.g. "MyApp" from "MyApp, Version=…", forms the resource
            // prefix; only resources under its Resources.Migrations folder count.
            var projectNamespace = baseAssembly.FullName.Split(',').FirstOrDefault();

            return baseAssembly.GetManifestResourceNames()
                .Where(x => x.Contains(projectNamespace + ".Resources.Migrations.")).ToArray();
        }

        /// <summary>
        /// Comment lines split the script into statements: "-- a\nX;\n-- b\nY;" gives "X;" and
        /// "Y;", with the empty leading piece dropped. Statements with no comment line between them
        /// stay in one chunk.
        /// </summary>
        private static string[] GetSqlQueries(string text)
            => Regex.Split(text, "\\n?\\-\\-.*\\n+").Where(x => !string.IsNullOrEmpty(x)).ToArray();

        private static string ReadFileFromAssets(Assembly baseAssembly, string file)
        {
            // Returns null when no resource has that name, in which case the method returns an
            // empty string.
            var fileStream = baseAssembly.GetManifestResourceStream(file);

            var str = string.Empty;

            if (fileStream != null)
            {
                using var reader = new StreamReader(fileStream);

                str = reader.ReadToEnd();
            }

            return str;
        }
    }
}
