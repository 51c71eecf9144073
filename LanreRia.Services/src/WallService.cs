/*
 * Loads wall entries for a circle in pages and posts hide and report requests as JSON to the wall
 * controller, with one client shared by all calls of an instance. The read falls back to an empty
 * list, and the two actions to false, when the status fails or any step throws.
 */
namespace LanreRia.Services
{
    using Helpers;
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    public class WallService : IWallService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Wall";

        /// <summary>
        /// Null arguments format as empty text. For example, circleId "c1", isDown true, no
        /// currentId and limit 20 give ?circleId=c1&amp;isDown=True&amp;currentId=&amp;limit=20.
        /// </summary>
        public async Task<List<WallModels>> GetWall(string circleId, bool? isDown, Guid? currentId, int? limit)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "?circleId={1}&isDown={2}&currentId={3}&limit={4}", Controller, circleId, isDown, currentId, limit));
            var result = new List<WallModels>();
            try
            {
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<List<WallModels>>(content);
                }
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<bool> Hide(ud_BELRINOHide obj)
        {
            // The action name goes in as format argument 1, so this posts to the base address plus
            // /Hide; Report does the same with /Report.
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/{1}", Controller, "Hide"));

            try
            {
                var json = JsonConvert.SerializeObject(obj);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(uri, content);
                string status = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {

                return false;
            }
        }

        public async Task<bool> Report(ud_BELRINOReport obj)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/{1}", Controller, "Report"));

            try
            {
                var json = JsonConvert.SerializeObject(obj);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(uri, content);
                string status = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {

                return false;
            }
        }
    }

    /// <summary>
    /// A plain result shape with a success flag, an error code, a message and a token. Its
    /// properties are public and settable so Newtonsoft.Json can fill them.
    /// </summary>
    public class objResult
    {
        public bool isSuccess { set; get; }
        public string errorCode { set; get; }
        public string message { set; get; }
        public string token { set; get; }
    }
}
