/*
 * Reads the notification list from the backend and posts two actions on a single notification:
 * marking it read and accepting a friend request. Each instance keeps one client, and every call
 * addresses the notification controller through Constants.RestUrl, appending /Read or
 * /FriendRequest for the actions. The read falls back to an empty list, and each action to false,
 * whenever the status fails or any step throws.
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

    public class NotificationService : INotificationService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Notification";

        public event EventHandler<INotificationEventArgs> onRecieve;

        /// <summary>
        /// The request carries no parameters, so the backend alone decides which notifications come
        /// back. An empty list is returned on a failed status or on any exception.
        /// </summary>
        public async Task<List<ud_BELRINONotification>> GetList()
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl, Controller));
            List<ud_BELRINONotification> result = new List<ud_BELRINONotification>();
            try
            {
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<List<ud_BELRINONotification>>(content);
                }
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<bool> PostRead(ud_BELRINONotification ud_BELRINONotification)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/Read", Controller));

            try
            {
                var json = JsonConvert.SerializeObject(ud_BELRINONotification);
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
        /// Sends the whole notification model to /FriendRequest, not just an id, and the result is
        /// only whether the status code was a success.
        /// </summary>
        public async Task<bool> PostAcceptFriend(ud_BELRINONotification ud_BELRINONotification)
        {
            Uri uri = new Uri(string.Format(Constants.RestUrl + "/FriendRequest", Controller));

            try
            {
                var json = JsonConvert.SerializeObject(ud_BELRINONotification);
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

        public void OnRecieve()
        {
        }
    }
}
