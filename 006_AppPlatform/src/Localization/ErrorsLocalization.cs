/*
 * Looks up display text for an API error through two dictionary levels: the outer one keyed by the
 * error's On string, the inner one by its TypeEnum value. TranslateError returns the matching
 * entry, or falls back when either key is missing.
 */
using System.Collections.Generic;
using Brasalia.Core.Api.Models.Serialize.Error;
using Error = Brasalia.Core.Api.Models.Serialize.Error.Index;

namespace App.Platform.Localization
{
    /// <summary>
    /// error localization
    /// </summary>
    public class ErrorLocalization : Dictionary<Error.TypeEnum, string>
    {

    }

    /// <summary>
    /// errors localization
    /// </summary>
    public class ErrorsLocalization : Dictionary<string, ErrorLocalization>
    {
        /// <summary>
        /// Translate error
        /// </summary>
        /// <param name="error"></param>
        /// <param name="unknownMessage"></param>
        /// <returns></returns>
        public string TranslateError(Error error, string unknownMessage = null)
        {
            if (ContainsKey(error.On))
            {
                var locError = this[error.On];

                if (locError.ContainsKey(error.Type))
                {
                    return locError[error.Type];
                }
            }

            // Reached when On or Type has no entry; a null unknownMessage gives the fixed English
            // text.
            return unknownMessage ?? "Unknown error";
        }
    }
}
