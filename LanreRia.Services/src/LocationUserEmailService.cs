/*
 * Submits a location email model to the backend as JSON and reports whether the reply was a
 * success.
 */
namespace LanreRia.Services
{
    using Helpers;
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin;

    public class LocationUserEmailService : ILocationUserEmailService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/LocationUserEmail";

        public event EventHandler<INotificationEventArgs> onRecieve;

        /// <summary>
        /// Posts to the controller's base address; a non-success status returns false and is not
        /// reported anywhere.
        /// </summary>
        public async Task<bool> Post(LocationUserEmailModels locationUserEmailModels)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl, Controller));

            try
            {
                var json = JsonConvert.SerializeObject(locationUserEmailModels);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(uri, content);
                string status = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                // Any exception during serialization, sending or reading is sent to Xamarin
                // Insights, tagged with the service and method names, and the call then returns
                // false instead of throwing.
                Insights.Report(ex, new System.Collections.Generic.Dictionary<string, string> { { "LocationUserEmailService", "Post" } });
                return false;
            }
        }
    }
}
