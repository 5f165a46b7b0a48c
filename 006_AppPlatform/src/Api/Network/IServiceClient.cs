/*
 * Contract for the client that sends the app's JSON requests. It exposes the base address, token
 * and cookie store, lets callers set an auth value and reset the client, and reports connectivity
 * changes through a settable callback.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace App.Platform.Api.Network
{
    /// <summary>
    /// Sends the app's JSON requests to the club's server.
    /// </summary>
    public interface IServiceClient
    {
        Action<ConnectivityStatus> ConnectivityStatusChanged { get; set; }

        Uri BaseUri { get; }

        string Token { get; }

        CookieContainer CookieContainer { get; }

        void ResetClient();

        void SetAuthToken(string key, string value);

        Task SendAsync(string path, HttpMethod method, CancellationTokenSource cts = null);

        Task<DataResponseModel<TResultMessage>> SendAsync<TResultMessage>(string path, HttpMethod method, CancellationTokenSource cts = null)
            where TResultMessage : ResponseMessage;

        /// <summary>
        /// The cancellation source and the cached flag are optional; the result type must derive
        /// from ResponseMessage.
        /// </summary>
        Task<TResultMessage> SendAsync<TRequestMessage, TResultMessage>(string path, HttpMethod method, TRequestMessage message, CancellationTokenSource cts = null, bool cached = false)
            where TResultMessage : ResponseMessage;
    }
}
