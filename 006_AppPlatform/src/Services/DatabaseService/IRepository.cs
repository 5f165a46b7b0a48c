/*
 * Declares saving one model or a list, reading by primary key, by a filter expression or by chosen
 * columns, and clearing tables; each T needs a parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace App.Platform.Services.DatabaseService
{
    /// <summary>
    /// Stores and reads the app's cached models in the local database.
    /// </summary>
    public interface IRepository
    {
        void Save<T>(T entity, bool withChildren = false) where T : new();

        void SaveAll<T>(IList<T> models, bool recurcive = false) where T : new();

        T Get<T>(object pk, bool recurcive = false) where T : new();

        List<T> GetAll<T>(Expression<Func<T, bool>> filter = null, bool recurcive = false) where T : new();

        /// <summary>
        /// Takes its condition as raw text, unlike GetAll's expression filter.
        /// </summary>
        T GetSpecificProperties<T>(string where, params string[] columnNames) where T : new();

        int ClearTables(params Type[] tables);
    }
}
