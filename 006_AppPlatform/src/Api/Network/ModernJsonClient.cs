/*
 * Sends JSON requests to a configured base URL and returns typed response models, waiting out lost
 * connectivity and server outages instead of failing. The constructor sets serializer options and
 * starts ConfigureClient, which builds the cookie container, HttpClient and retry policy, then
 * completes _configured. The public SendAsync overloads funnel into SendAsyncNew. It either goes
 * straight to MakeRequest with an ExecuteRequest closure, or through HandleCachedRequest, which
 * serves a stored reply from the repository and refreshes it over the network. State shared across
 * calls is the cookie container, the auth header pair, _tcs for internet waits and _isInProgress
 * for server waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Polly;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Brasalia.Core.Api.Fields;
using Polly.Retry;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Error;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services;
using App.Platform.Services.DatabaseService;
using App.Platform.Database;
using System.Threading;
using Brasalia.Core;
using App.Platform.Api.JsonConverters;

namespace App.Platform.Api.Network
{
    public class ModernJsonClient : IServiceClient
    {
        HttpClient _httpClient;
        AsyncRetryPolicy<HttpResponseMessage> _retryPolicy;
        /// <summary>
        /// True only while WaitingServerAvailability is polling, so a network change during that
        /// time reports ServerInvalid rather than Ok.
        /// </summary>
        bool _isInProgress;
        /// <summary>
        /// Header name and value, added to each request once SetAuthToken has given both;
        /// ResetClient clears them.
        /// </summary>
        private string _authTokenKey;
        private string _authTokenValue;
        private readonly IConfiguration _configuration;
        private readonly IRepository _repository;
        private readonly ConnectivityService _connectivityService;

        /// <summary>
        /// Completed by OnConnectivityChanged when network access returns, which releases every
        /// request parked in WaitInternetConnection; it is then replaced with a fresh source for
        /// the next outage.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        /// <summary>
        /// Completed once ConfigureClient has created the HttpClient and retry policy.
        /// </summary>
        private readonly TaskCompletionSource<bool> _configured = new TaskCompletionSource<bool>();

        public Action<ConnectivityStatus> ConnectivityStatusChanged { get; set; }
        public Uri BaseUri { get; private set; }
        public string Token => _authTokenValue;
        public CookieContainer CookieContainer { get; set; }

        readonly JsonSerializerSettings _settings = new JsonSerializerSettings();
        /// <summary>
        /// Used twice: the retry policy retries these statuses, and MakeRequest treats a final
        /// response with one of them as an unavailable server.
        /// </summary>
        readonly HttpStatusCode[] _httpStatusCodesWorthRetrying = {
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout
        };

        public ModernJsonClient(IConfiguration configuration)
        {
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
            _connectivityService = Resolver.Resolve<ConnectivityService>();

            _configuration = configuration;
            _repository = Resolver.Resolve<IRepository>();

            // The same settings serialize requests, deserialize replies and read and write the
            // cache. Enum tolerance, attachment conversion and omission of null properties
            // therefore apply to all of them.
            _settings.Converters.Add(new TolerantEnumConverter());
            _settings.Converters.Add(new Brasalia.Core.Api.Fields.Attachment.Converter());
            _settings.NullValueHandling = NullValueHandling.Ignore;

            ConfigureClient();
        }

        #region private methods

        /// <summary>
        /// async void: the constructor cannot await it, so _httpClient and _retryPolicy stay unset
        /// until GetUniqueId completes, so MakeRequest waits on _configured before sending.
        /// </summary>
        async void ConfigureClient()
        {
            BaseUri = new Uri(_configuration.BaseUrl);
            CookieContainer = new CookieContainer();
            var uniqueId = await Resolver.Resolve<IDeviceInfo>().GetUniqueId();
            CookieContainer.Add(BaseUri, new Cookie("app_id", _configuration.App) { Path = "/", HttpOnly = false });
            CookieContainer.Add(BaseUri, new Cookie("platform", Device.RuntimePlatform.ToLower()) { Path = "/", HttpOnly = false });
            CookieContainer.Add(BaseUri, new Cookie("visitor_uuid", uniqueId) { Path = "/", HttpOnly = false });

            // UseCookies is false, so the handler does not manage cookies itself. ExecuteRequest
            // writes the Cookie header from CookieContainer and copies Set-Cookie replies back
            // into it by hand.
            var handler = new ModernHttpClient.NativeMessageHandler
            {
                UseCookies = false,
                CookieContainer = CookieContainer,
                DisableCaching = true,
                Timeout = TimeSpan.FromSeconds(65)
            };

            _httpClient = new HttpClient(handler);

            // Allows up to three retries after the first attempt, waiting 2, 4 and then 8 seconds
            // (2 to the power of the attempt number). It retries on HttpRequestException,
            // WebException or a 503 or 504 response, and the retry callback does nothing.
            _retryPolicy = Policy.Handle<HttpRequestException>().Or<WebException>()
           .OrResult<HttpResponseMessage>(r => _httpStatusCodesWorthRetrying.Contains(r.StatusCode))
           .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)), (ex, timespan, attempt, context) =>
             {
             });
            _configured.TrySetResult(true);
        }

        /// <summary>
        /// Never throws for request failures; a server that can't be reached is waited for, JSON
        /// errors map to Exception and everything else to Unknown, with the exception message
        /// carried in the model.
        /// </summary>
        private async Task<DataResponseModel<TResultMessage>> MakeRequest<TResultMessage>(Func<Task<HttpResponseMessage>> loadingFunction)
            where TResultMessage : ResponseMessage
        {
            // Configuration must finish first because _httpClient and _retryPolicy are null until
            // then. The internet wait then blocks until OnConnectivityChanged reports network
            // access.
            await _configured.Task;
            await WaitInternetConnection();

            try
            {
                // loadingFunction is called again on each retry, so each attempt builds a new
                // HttpRequestMessage and content; HttpClient refuses to send the same message
                // twice.
                using (var httpResult = await _retryPolicy.ExecuteAsync(loadingFunction))
                {
                    // If all four attempts still got 503 or 504, the server is polled until it is
                    // available. The whole request is then repeated, including the configuration
                    // and internet waits, with no limit.
                    if (_httpStatusCodesWorthRetrying.Contains(httpResult.StatusCode))
                    {
                        await WaitingServerAvailability();
                        return await MakeRequest<TResultMessage>(loadingFunction); //we start again from the beginning
                    }

                    // Any other status, including 4xx and 500, is not an exception here: it is
                    // deserialized and returned with its status code.
                    return await WrapResponse<TResultMessage>(httpResult);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is WebException)
            {
                // The retries are exhausted and the server still can't be reached: wait for it as
                // for a server that keeps answering 503/504, then start again.
                await WaitingServerAvailability();
                return await MakeRequest<TResultMessage>(loadingFunction);
            }
            catch (JsonSerializationException je)
            {
                return WrapError<TResultMessage>(je, ResponseErrorType.Exception);
            }
            catch (JsonReaderException jre)
            {
                return WrapError<TResultMessage>(jre, ResponseErrorType.Exception);
            }
            catch (Exception e)
            {
                // Anything else, including cancellation after the 65-second limit, ends as
                // Unknown.
                return WrapError<TResultMessage>(e, ResponseErrorType.Unknown);
            }
        }

        public void ResetClient()
        {
            // Clearing the token pair stops the auth header. ConfigureClient then builds a new
            // HttpClient and a new cookie container holding fresh app_id, platform and
            // visitor_uuid cookies, which drops any cookies stored from Set-Cookie replies.
            _authTokenKey = null;
            _authTokenValue = null;
            ConfigureClient();
        }

        public void SetAuthToken(string key, string value)
        {
            _authTokenKey = key;
            _authTokenValue = value;
        }

        private async Task<HttpResponseMessage> ExecuteRequest<TRequestMessage>(string path, HttpMethod method, TRequestMessage requestMessage, CancellationTokenSource cts)
        {

            HttpContent httpContent = null;
            string rawJson = null;

            var url = path;
            if (cts == null)
                cts = new CancellationTokenSource();
            // The 65-second cancel is also applied to a caller's source, so a passed source is
            // cancelled after that time even if the caller never cancels it.
            cts.CancelAfter(TimeSpan.FromSeconds(65));

            // The no-body overloads use IVoidMessage as the request type, which skips
            // serialization and sends neither a query parameter nor a body.
            if (typeof(TRequestMessage) != typeof(IVoidMessage))
            {
                rawJson = JsonConvert.SerializeObject(requestMessage, _settings);

                // Add JSON to URL in GET methods to facilitate URL caching
                if (method == HttpMethod.Get)
                {
                    // Example: path "/api/x.json" with request {"a":1} becomes
                    // "/api/x.json?json=%7B%22a%22%3A1%7D"; a path that already contains "?" gets
                    // "&json=" instead.
                    url += url.Contains("?") ? "&" : "?";
                    url += "json=" + WebUtility.UrlEncode(rawJson);
                }
                // Send JSON body on other methods
                else
                {
                    httpContent = new StringContent(rawJson, Encoding.UTF8, "application/json");
                }
            }

            // Logs the path alone, without the json query part.
            Resolver.Resolve<ILoggingServiceProvider>().Debug($"Request::[{method}]::{BaseUri.OriginalString}{path}");

            var httpRequestMessage = new HttpRequestMessage
            {
                RequestUri = new Uri(BaseUri, url),
                Content = httpContent,
                Method = method
            };
            // Both halves must be set, so SetAuthToken with a null value sends no header.
            if (_authTokenKey != null && _authTokenValue != null)
                httpRequestMessage.Headers.Add(_authTokenKey, _authTokenValue);
            // Sent by hand because the handler's UseCookies is false.
            httpRequestMessage.Headers.Add("Cookie", CookieContainer.GetCookieHeader(BaseUri));

            // When the request model holds attachment properties, multipart content replaces the
            // plain JSON body, which is added to it as the "json" part.
            var multipartFormDataContent = CreateStreamContent(httpContent, requestMessage);
            if (multipartFormDataContent != null)
            {
                httpRequestMessage.Content = multipartFormDataContent;
            }

            var response = await _httpClient.SendAsync(httpRequestMessage, cts.Token);
            // Disposing each part closes the file streams opened in CreateStreamContent once the
            // send has finished.
            multipartFormDataContent?.ForEach(content => content.Dispose());
            // Header names are compared upper-cased, so any casing of Set-Cookie is picked up; the
            // container then supplies those cookies on later requests.
            var cookies = response.Headers.Where(kvp => kvp.Key.ToUpper() == "SET-COOKIE").SelectMany(kvp => kvp.Value).ToList();
            // Each Set-Cookie value is parsed on its own.
            foreach (var cookie in cookies)
                CookieContainer.SetCookies(BaseUri, cookie);
            return response;
        }

        private MultipartFormDataContent CreateStreamContent<TRequestMessage>(HttpContent httpContent, TRequestMessage requestMessage)
        {
            MultipartFormDataContent multipartFormDataContent = null;
            var attachmentFields = CollectAttachmentsForUpload(requestMessage);

            // Multipart is chosen as soon as any attachment property exists, even if none has a
            // file, in which case it holds only the JSON part. For GET, httpContent is null, so
            // the JSON stays in the query and only file parts are sent.
            if (attachmentFields.Count > 0)
            {
                multipartFormDataContent = new MultipartFormDataContent();
                foreach (var attachment in attachmentFields.Where((a) => a.HasFileAttached))
                {
                    MediaTypeHeaderValue.TryParse(attachment.ContentType, out MediaTypeHeaderValue mediaTypeHeaderValue);
                    // Each file is opened read-only with shared read access. The stream belongs to
                    // the StreamContent and is closed when ExecuteRequest disposes the parts.
                    var stream = new BufferedStream(new FileStream(attachment.Path, FileMode.Open, FileAccess.Read, FileShare.Read));
                    var fileStreamContent = new StreamContent(stream);
                    fileStreamContent.Headers.ContentType = mediaTypeHeaderValue;
                    // The form field name is the attachment's Uid, and the filename is its full
                    // local path.
                    fileStreamContent.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse($"form-data; name=\"{attachment.Uid}\"; filename=\"{attachment.Path}\"");
                    multipartFormDataContent.Add(fileStreamContent);
                }

                if (httpContent != null)
                {
                    httpContent.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse($"form-data; name=\"json\"");
                    multipartFormDataContent.Add(httpContent);
                }
            }

            return multipartFormDataContent;
        }

        private List<Attachment> CollectAttachmentsForUpload(object instance)
        {
            var attachments = new List<Attachment>();
            if (instance == null)
                return attachments;

            // Only properties declared on the runtime type itself and marked JsonProperty are
            // walked, so inherited properties are skipped. Any other marked value is searched
            // recursively, and a null value returns an empty list.
            foreach (var property in instance.GetType().GetTypeInfo().DeclaredProperties)
            {
                if (property.GetCustomAttribute<JsonPropertyAttribute>() != null)
                {
                    var value = property.GetValue(instance);
                    if (value is Attachment attachment)
                    {
                        attachments.Add(attachment);
                    }
                    else
                    {
                        attachments.AddRange(CollectAttachmentsForUpload(value));
                    }
                }
            }

            return attachments;
        }

        private async Task<DataResponseModel<TResultMessage>> WrapResponse<TResultMessage>(HttpResponseMessage httpResponseMessage) where TResultMessage : ResponseMessage
        {
            var responseBodyAsString = await httpResponseMessage.Content.ReadAsStringAsync();

            var statusCode = httpResponseMessage.StatusCode;
            var requestUri = httpResponseMessage.RequestMessage.RequestUri;

            // The log line leaves out the query string, so GET payloads carried in the json
            // parameter are not written.
            Resolver.Resolve<ILoggingServiceProvider>().Debug($"[{httpResponseMessage.RequestMessage.Method}]::[{statusCode}]::{requestUri.Scheme}://{requestUri.Host}{requestUri.AbsolutePath}");

            // A body that deserializes to null, such as an empty one, yields a default message.
            var data = JsonConvert.DeserializeObject<TResultMessage>(responseBodyAsString, _settings)
                       ?? Activator.CreateInstance<TResultMessage>();
            // The HTTP status is copied onto the message, so callers of the overload that returns
            // only Data can still see it.
            data.HttpStatusCode = statusCode;
            return new DataResponseModel<TResultMessage>(data, statusCode);
        }

        private DataResponseModel<TResultMessage> WrapError<TResultMessage>(Exception exception, ResponseErrorType status)
            where TResultMessage : ResponseMessage
        {
            Resolver.Resolve<ILoggingServiceProvider>().Debug(exception);
            // The exception message travels in the model. ErrorType is then set on its Data, so
            // callers that read only Data still see the kind of error.
            var res = new DataResponseModel<TResultMessage>(exception.Message, status);
            res.Data.ErrorType = status;
            return res;
        }


        /// <summary>
        /// Reports ServerInvalid, then polls CheckIsServerAvailable on a thread-pool thread until
        /// it returns true, first at once and then every 30 seconds with no limit. Only then is Ok
        /// raised, on the main thread.
        /// </summary>
        private async Task WaitingServerAvailability()
        {
            ConnectivityStatusChanged?.Invoke(ConnectivityStatus.ServerInvalid);
            _isInProgress = true;
            await Task.Run(() =>
            {
                Policy.HandleResult(false)
                         .WaitAndRetryForever(retryAttempt => TimeSpan.FromSeconds(30))
                         .Execute(() => _connectivityService.CheckIsServerAvailable().Result);
            });
            _isInProgress = false;
            Device.BeginInvokeOnMainThread(() => ConnectivityStatusChanged?.Invoke(ConnectivityStatus.Ok));
        }

        private Task WaitInternetConnection()
        {
            // When offline, NoInternet is raised and the caller waits on the current _tcs; when
            // online, a completed task lets the request go on at once.
            if (!_connectivityService.IsInternetAvailable)
            {
                ConnectivityStatusChanged?.Invoke(ConnectivityStatus.NoInternet);
                return _tcs.Task;
            }
            else
            {
                return Task.FromResult(true);
            }
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != NetworkAccess.None)
            {
                // A network change during a server wait reports ServerInvalid, because network
                // access alone does not show that the server answers.
                ConnectivityStatusChanged?.Invoke(_isInProgress ? ConnectivityStatus.ServerInvalid : ConnectivityStatus.Ok);
                // Completing before replacing matters: requests already waiting hold the old task
                // and are released, while later outages wait on the new one.
                _tcs.TrySetResult(true);
                _tcs = new TaskCompletionSource<bool>();
            }
            else
            {
                ConnectivityStatusChanged?.Invoke(ConnectivityStatus.NoInternet);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The typed result is discarded; only completion is returned.
        /// </summary>
        public Task SendAsync(string path, HttpMethod method, CancellationTokenSource cts = null)
        {
            return SendAsync<ResponseMessage>(path, method,  cts);
        }

        public async Task<DataResponseModel<TResultMessage>> SendAsync<TResultMessage>(string path, HttpMethod method, CancellationTokenSource cts = null)
            where TResultMessage : ResponseMessage
        {
            return await SendAsyncNew<IVoidMessage, TResultMessage>(path, method, null, cts); 
        }

        /// <summary>
        /// With cached set, the call goes through HandleCachedRequest. Otherwise it goes straight
        /// to MakeRequest, which re-runs the ExecuteRequest closure on each attempt.
        /// </summary>
        public async Task<DataResponseModel<TResultMessage>> SendAsyncNew<TRequestMessage, TResultMessage>(string path,
                                                                                                              HttpMethod method,
                                                                                                              TRequestMessage requestMessage,
                                                                                                              CancellationTokenSource cts = null, 
                                                                                                              bool cached = false)
            where TResultMessage : ResponseMessage
        {
            DataResponseModel<TResultMessage> result;
            if (cached)
            {
                result = await HandleCachedRequest<TRequestMessage, TResultMessage>(path, method, requestMessage, cts);
            }
            else
            {
                result = await MakeRequest<TResultMessage>(async () => await ExecuteRequest(path, method, requestMessage, cts));
            }
            return result;
        }

        public async Task<TResultMessage> SendAsync<TRequestMessage, TResultMessage>(string path,
                                                                                     HttpMethod method,
                                                                                     TRequestMessage requestMessage,
                                                                                     CancellationTokenSource cts = null,
                                                                                     bool cached = false)
            where TResultMessage : ResponseMessage
        {
            var response = await SendAsyncNew<TRequestMessage, TResultMessage>(path, method, requestMessage, cts, cached);
            // Returns only the message; its HttpStatusCode, and its ErrorType when the request
            // failed, carry the outcome.
            return response.Data;
        }

        private async Task<DataResponseModel<TResultMessage>> HandleCachedRequest<TRequestMessage, TResultMessage>(string path, HttpMethod method, TRequestMessage requestMessage, CancellationTokenSource cts = null)
            where TResultMessage : ResponseMessage
        {
            var tcs = new TaskCompletionSource<DataResponseModel<TResultMessage>>();
            DataResponseModel<TResultMessage> result = null;

            string queryJson = null;
            if (typeof(TRequestMessage) != typeof(IVoidMessage))
            {
                queryJson = JsonConvert.SerializeObject(requestMessage, _settings);
            }

            // The stored entry is looked up by path alone, with single quotes doubled in the
            // filter string; the request JSON is compared afterwards.
            ETagEntity savedETagEntity = _repository.GetSpecificProperties<ETagEntity>("Url=='" + path?.Replace("'", "''") + "'");
            // return first recent result
            if (savedETagEntity != null && savedETagEntity.RequestBlobbed == queryJson)
            {
                // Reached only when the path and the serialized request both match; with no
                // request body, both request strings are null and still match.
                var cachedResult = JsonConvert.DeserializeObject<TResultMessage>(savedETagEntity.ResponseBlobbed, _settings);

                if (cachedResult != null)
                {
                    cachedResult.HttpStatusCode = HttpStatusCode.OK;
                    result = new DataResponseModel<TResultMessage>(cachedResult, HttpStatusCode.OK);

                    // The cached reply is returned after a 200 ms pause, and only then does the
                    // network refresh below start.
                    await Task.Delay(200);
                }
            }

            // The refresh is not awaited. A success rewrites the entry with this path, request and
            // reply, so each path keeps only its latest request; a failure leaves the cache as it
            // was.
            SendAsyncNew<TRequestMessage, TResultMessage>(path, method, requestMessage, cts, false).ContinueWith(task =>
            {
                if (task.Result.IsSuccessStatusCode)
                {
                    var json = JsonConvert.SerializeObject(task.Result.Data, _settings);
                    if (savedETagEntity == null)
                        savedETagEntity = new ETagEntity();
                    savedETagEntity.Url = path;
                    savedETagEntity.RequestBlobbed = queryJson;
                    savedETagEntity.ResponseBlobbed = json;
                    _repository.Save(savedETagEntity, withChildren: false);
                }

                tcs.SetResult(task.Result);
            });

            // Example: the first call for a path finds no entry, so it waits for the network reply
            // and stores it. A second call with the same request gets the stored reply at once
            // while the network refresh updates the entry.
            return result ?? await tcs.Task;
        }

        #endregion
    }
}
