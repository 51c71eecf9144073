/*
 * Wraps the backend's safety-score endpoints: the user's own rating of a place, posting a rating with its comment and
 * photos, and the places the user has rated. Failures give null, a failed ResponseResult or an empty list.
 */
namespace LanreRia.Services
{
    using Helpers;
    using LanreRia.Models;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class SafetyScoreService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/SafetyScore";

        public Task<ud_BELRINOSafetyScore> GetByUserAndLocation(int userId, string googlePlaceId) =>
            Client.GetJsonAsync<ud_BELRINOSafetyScore>(new Uri(string.Format(Constants.RestUrl + "?userId={1}&googlePlaceId={2}", Controller, userId, Uri.EscapeDataString(googlePlaceId ?? ""))), null);

        /// <summary>ErrorCode PENDING or NONE means the rating was not saved: it asked to inform the organisation,
        /// which the user may do once an attachment request (RequestAttachPage) is granted.</summary>
        public Task<ResponseResult> Post(SafetyScoreModels model) =>
            Client.PostJsonAsync(new Uri(string.Format(Constants.RestUrl, Controller)), model, new ResponseResult());

        public Task<List<ud_BELRINOSafetyScoreHistory_GetByUser_Result>> GetHistoryByUser(int? userId, int? limit) =>
            Client.GetJsonAsync(new Uri(string.Format(Constants.RestUrl + "/History?userId={1}&limit={2}", Controller, userId, limit)), new List<ud_BELRINOSafetyScoreHistory_GetByUser_Result>());
    }
}
