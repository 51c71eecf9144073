/*
 * Wraps the backend's circle-member endpoints: a circle's people, people found by a keyword, inviting one into a
 * circle, blocking and unblocking a friend and changing a membership (Status 2 removes it; UserId 0 is the user).
 * Failures give an empty list or false.
 */
namespace LanreRia.Services
{
    using Helpers;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class CircleUserService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/CircleUser";

        Uri Action(string action) => new Uri(string.Format(Constants.RestUrl + "/{1}", Controller, action));

        public Task<List<objPeopleInCircle>> GetPeopleInCircle(Guid circleId) =>
            Client.GetJsonAsync(new Uri(string.Format(Constants.RestUrl + "?circleId={1}", Controller, circleId)), new List<objPeopleInCircle>());

        public Task<List<objAutoSuggestPeople>> AutoSuggestPeoples(string keyword) =>
            Client.GetJsonAsync(new Uri(string.Format(Constants.RestUrl + "/Suggest?keyword={1}", Controller, Uri.EscapeDataString(keyword))), new List<objAutoSuggestPeople>());

        public Task<bool> AddPeopleToCircle(objPeopleInCircle people) => Client.PostJsonAsync(Action("Add"), people);

        public Task<bool> BlockPerson(ud_BELRINOBlockFriend friend) => Client.PostJsonAsync(Action("Block"), friend);

        public Task<bool> UnblockPerson(ud_BELRINOBlockFriend friend) => Client.PostJsonAsync(Action("Unblock"), friend);

        public Task<bool> Update(Guid circleId, ud_BELRINOCircleUser circleUser) => Client.PostJsonAsync(Action(circleId.ToString()), circleUser);
    }
}
