/*
 * Reads a place's reviews and the counts of its ratings by evaluation and score. Failures give an empty list.
 */
namespace LanreRia.Services
{
    using Helpers;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class CommentService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Comment";

        Uri Uri(string action, string googlePlaceId) =>
            new Uri(string.Format(Constants.RestUrl + "/{1}?googlePlaceId={2}", Controller, action, System.Uri.EscapeDataString(googlePlaceId ?? "")));

        public Task<List<CommentModels>> GetByLocation(string googlePlaceId) => Client.GetJsonAsync(Uri("ByLocation", googlePlaceId), new List<CommentModels>());

        public Task<List<ud_BELRINOCommentCount_Result>> CountByLocation(string googlePlaceId) =>
            Client.GetJsonAsync(Uri("CountByLocation", googlePlaceId), new List<ud_BELRINOCommentCount_Result>());
    }
}
