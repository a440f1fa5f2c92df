/*
 * Wraps the app's HTTP API as typed GET calls. One HttpClient carries identifying headers and a
 * 10-second timeout for every call. Each public method builds a path, and optionally a query, that
 * GetRequestMessage places under the site's language segment and "eua". MakeRequest then sends it
 * and returns the raw body text, HTTP status and an OK/FATAL flag in an ApiResponse. No exception
 * leaves MakeRequest; failures come back as a FATAL response.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IxdeNor.Dependencies;
using IxdeNor.Models;
using Xamarin.Forms;

namespace IxdeNor.Services
{
    public class ApiService : IApiService
    {
        /// <summary>
        /// Created once per ApiService and reused for every request, so the default headers set in
        /// the constructor go out with each call.
        /// </summary>
        private readonly HttpClient httpClient;
        private const string JsonContentType = "application/json";

        public ApiService()
        {
            httpClient = new HttpClient
            {
                BaseAddress = new Uri(Helpers.WebsiteUrls.BaseUrl),
                Timeout = TimeSpan.FromSeconds(10),
            };

            // These identity headers come from platform services resolved through
            // DependencyService, so the constructor needs those implementations registered before
            // it runs.
            httpClient.DefaultRequestHeaders.Add("X-App-Id", DependencyService.Get<IApp>().ApplicationId);
            httpClient.DefaultRequestHeaders.Add("X-App-Version", DependencyService.Get<IAppVersion>().Name);
            httpClient.DefaultRequestHeaders.Add("X-App-Stage", DependencyService.Get<IAppVersion>().Stage);
            httpClient.DefaultRequestHeaders.Add("X-App-OS", Device.RuntimePlatform);

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonContentType));
        }

        /// <summary>
        /// Defers the send so MakeRequest can run it inside its own try block.
        /// </summary>
        private delegate Task<HttpResponseMessage> Request();

        private HttpRequestMessage GetRequestMessage(HttpMethod httpMethod, string path)
        {
            return GetRequestMessage(httpMethod, new UriBuilder
            {
                Path = path,
            });
        }

        private HttpRequestMessage GetRequestMessage(HttpMethod httpMethod, UriBuilder urlParts)
        {

            // The full URL is rebuilt from BaseUrl and the current language for each request, so a
            // language change applies to the next call. For example, the path "/manuals" ends up
            // as BaseUrl/{language path}/eua/manuals.
            UriBuilder uriBuilder = new UriBuilder($"{Helpers.WebsiteUrls.BaseUrl}/{App.Current.Language.SiteLanguagePath}/eua");
            uriBuilder.Path += urlParts.Path;
            uriBuilder.Password = urlParts.Password;
            uriBuilder.UserName = urlParts.UserName;
            // UriBuilder.Query returns its value with a leading '?', so the '?' is trimmed before
            // assigning it to avoid a doubled "??".
            uriBuilder.Query = urlParts.Query.TrimStart('?');

            return new HttpRequestMessage(httpMethod, uriBuilder.Uri);
        }

        /// <summary>
        /// Any exception while sending or reading the body, including a timeout or cancellation,
        /// falls through to the BadRequest/FATAL result with a null body.
        /// </summary>
        private async Task<ApiResponse<ResponseType>> MakeRequest<ResponseType>(Request request)
        {
            try
            {
                using (HttpResponseMessage response = await request())
                {
                    // Only 2xx codes map to OK. Other statuses still carry the body and the real
                    // status code.
                    return new ApiResponse<ResponseType>(
                        await response.Content.ReadAsStringAsync(),
                        response.StatusCode,
                        response.IsSuccessStatusCode ? ResponseStatus.OK: ResponseStatus.FATAL
                    );
                }
            }           
            catch (Exception)
            {

            }


            return new ApiResponse<ResponseType>(null, HttpStatusCode.BadRequest, ResponseStatus.FATAL);
        } 

        public async Task<ApiResponse<List<RadiatorCollectionBasics>>> GetRadiatorCollections(RadiatorCollectionCategory category, CancellationToken cancellationToken)
        {
            // Only its path and query survive GetRequestMessage.
            UriBuilder uriBuilder = new UriBuilder
            {
                Path = "/radiator-collections",
            };

            if (category != null)
            {
                // Parsing the empty query gives a collection whose ToString URL-encodes the pairs.
                // For example, an Id of "abc" becomes "category=abc".
                NameValueCollection qs = HttpUtility.ParseQueryString(uriBuilder.Query);
                qs["category"] = category.Id;
                uriBuilder.Query = qs.ToString();
            }

            var httpRequest = GetRequestMessage(HttpMethod.Get, uriBuilder);
            return await MakeRequest<List<RadiatorCollectionBasics>>(() =>
            {
                return httpClient.SendAsync(httpRequest, cancellationToken);
            });
        }

        public async Task<ApiResponse<RadiatorCollection>> GetRadiatorCollection(string id, CancellationToken cancellationToken)
        {
            // A null or blank id returns a FATAL result without any network call.
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ApiResponse<RadiatorCollection>(null, HttpStatusCode.BadRequest, ResponseStatus.FATAL);
            }

            // The id is concatenated into the path as given.
            var httpRequest = GetRequestMessage(HttpMethod.Get, "/radiator-collection/" + id);
            return await MakeRequest<RadiatorCollection>(() =>
            {
                return httpClient.SendAsync(httpRequest, cancellationToken);
            });
        }


        public async Task<ApiResponse<RadiatorModel>> GetRadiatorModel(string id, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ApiResponse<RadiatorModel>(null, HttpStatusCode.BadRequest, ResponseStatus.FATAL);
            }

            var httpRequest = GetRequestMessage(HttpMethod.Get, "/radiator-model/" + id);
            return await MakeRequest<RadiatorModel>(() =>
            {
                return httpClient.SendAsync(httpRequest, cancellationToken);
            });
        }

        public async Task<ApiResponse<List<RadiatorCollectionCategory>>> GetRadiatorCollectionCategories(CancellationToken cancellationToken)
        {
            // Takes no parameters besides the cancellation token, and unlike
            // GetRadiatorCollections sends no query string.
            var httpRequest = GetRequestMessage(HttpMethod.Get, "/radiator-collection-categories");
            return await MakeRequest<List<RadiatorCollectionCategory>>(() =>
            {
                return httpClient.SendAsync(httpRequest, cancellationToken);
            });
        }

        public async Task<ApiResponse<Manuals>> GetManuals(CancellationToken cancellationToken)
        {
            var httpRequest = GetRequestMessage(HttpMethod.Get, "/manuals");
            return await MakeRequest<Manuals>(() =>
            {
                return httpClient.SendAsync(httpRequest, cancellationToken);
            });
        }

    }
}
