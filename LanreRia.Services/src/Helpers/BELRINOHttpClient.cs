/*
 * The app's HTTP client: every request carries the stored session token. The Json helpers do what each REST client
 * of this app does: send and read JSON with Newtonsoft.Json and never throw out to the caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LanreRia.Services.Helpers
{
    public class BELRINOHttpClient : HttpClient
    {
        public BELRINOHttpClient() : base(new TokenHandler()) { }

        /// <summary>Returns the parsed reply, or fallback on a failed status or any error.</summary>
        public async Task<T> GetJsonAsync<T>(Uri uri, T fallback)
        {
            try
            {
                var response = await GetAsync(uri);
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        /// <summary>Posts item as JSON and returns the parsed reply, or fallback on a failed status or any error.</summary>
        public async Task<T> PostJsonAsync<T>(Uri uri, object item, T fallback, string token = null)
        {
            try
            {
                var response = await PostJson(uri, item, token);
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        /// <summary>Posts item as JSON and returns whether the status was a success.</summary>
        public async Task<bool> PostJsonAsync(Uri uri, object item, string token = null)
        {
            try
            {
                return (await PostJson(uri, item, token)).IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        Task<HttpResponseMessage> PostJson(Uri uri, object item, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
            };
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return SendAsync(request);
        }

        class TokenHandler : DelegatingHandler
        {
            public TokenHandler() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                if (request.Headers.Authorization == null && Application.Current != null
                    && Application.Current.Properties.TryGetValue(Constants.TokenKey, out var token) && token is string value && value.Length > 0)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", value);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
