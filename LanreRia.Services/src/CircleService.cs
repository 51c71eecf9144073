/*
 * Wraps the backend's circle endpoints: it fetches the circles for a user, creates and updates
 * circles and sends alerts, turning each model into JSON or each reply into objects with
 * Newtonsoft.Json. Every method builds its address by passing Controller to string.Format as
 * argument 0 of Constants.RestUrl, so the controller name lands wherever that string places {0}.
 * No HTTP or JSON step throws out to the caller: the read falls back to an empty list and the
 * writes return false. The classes at the end are plain data shapes, and objCircle is the element
 * type that GetCircleByUser returns.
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

    public class CircleService : ICircleService
    {
        /// <summary>
        /// Each CircleService instance creates its own client and reuses it for all of its calls.
        /// </summary>
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Circle";


        /// <summary>
        /// Returns the circles for userId. It returns an empty list when the status is not a
        /// success or when any step of the request or the parse throws. For userId 42, the query
        /// appended to the base address is ?userId=42.
        /// </summary>
        public async Task<List<objCircle>> GetCircleByUser(int userId)
        {
            // The Uri is built outside the try, so a malformed base address throws
            // UriFormatException to the caller instead of giving an empty list.
            Uri uri = new Uri(string.Format(Constants.RestUrl + "?userId={1}", Controller, userId));
            var result = new List<objCircle>();
            try
            {
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<List<objCircle>>(content);
                }
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<bool> AddNewCircle(ud_BELRINOCircle item)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl, Controller));

            try
            {
                var json = JsonConvert.SerializeObject(item);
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

        public async Task<bool> SendAlert(AlertModels alert)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/SendAlert", Controller));

            try
            {
                var json = JsonConvert.SerializeObject(alert);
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

        /// <summary>
        /// Sends the circle with PUT to the base address plus /{id}, with the Guid in its default
        /// hyphenated form, and returns whether the status code was a success.
        /// </summary>
        public async Task<bool> Update(Guid id, ud_BELRINOCircle obj)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/{1}", Controller, id));

            try
            {
                var json = JsonConvert.SerializeObject(obj);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PutAsync(uri, content);
                string status = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {

                return false;
            }
        }
    }

    public class objPeopleInCircle
    {
       
        public int UserId { get; set; }
        public int? IsAdmin { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string AvatarUrl { get; set; }
        public int? Status { get; set; }
        public Guid CircleId { get; set; }
        public string CircleName { get; set; }
        public bool IsBlocked { get; set; }
        
    }

    public class objAutoSuggestPeople
    {
        public int UserId { get; set; }
        public string Name { get; set; }
        public string LoginName { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string AvatarUrl { get; set; }
        public string Country { get; set; }
        public string State { get; set; }

    }

    public class objCircle
    {
        public Guid CircleId { get; set; }
        public string Name { get; set; }
        public int? Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public bool CanEdit { get; set; }
    }
}
