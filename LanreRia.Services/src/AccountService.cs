/*
 * Wraps the backend's account endpoints: login, the signed-in user's info, logout, sign-up with its activation code,
 * a new or changed password, the profile and the emergency contact. Each call goes to Controller plus an action; none
 * throws out to the caller: a failed call gives a result whose isSuccess is false, null, or false.
 */
namespace LanreRia.Services
{
    using Helpers;
    using Models;
    using Resources;
    using System;
    using System.Threading.Tasks;

    public class AccountService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Account";

        Uri Action(string action) => new Uri(string.Format(Constants.RestUrl + "/{1}", Controller, action));

        Task<objResult> Post(string action, object item, string token = null) =>
            Client.PostJsonAsync(Action(action), item, new objResult { message = AppResource.ActiveCodePage_sendFail }, token);

        /// <summary>A refused login has isSuccess false; errorCode "invalid_active" means the account awaits its activation code.</summary>
        public Task<objResult> Login(string userName, string password) =>
            Client.PostJsonAsync(Action("Login"), new { UserName = userName, Password = password }, new objResult { message = AppResource.LoginPage_fail });

        /// <summary>The user of the stored token, or null.</summary>
        public Task<UserInfoViewModel> UserInfo() => Client.GetJsonAsync<UserInfoViewModel>(Action("UserInfo"), null);

        /// <summary>Returns an empty string when the backend ended the session, else the error text.</summary>
        public async Task<string> Logout(string token) =>
            await Client.PostJsonAsync(Action("Logout"), new { }, token) ? "" : AppResource.AccountService_LogOutFail;

        /// <summary>Returns null on success, else the backend's message.</summary>
        public async Task<string> SignUp(string fullName, string email, string password, string confirmPassword)
        {
            var result = await Post("SignUp", new { FullName = fullName, Email = email, Password = password, ConfirmPassword = confirmPassword });
            return result.isSuccess ? null : result.message;
        }

        public Task<objResult> SendActiveCode(UserActiveViewModel userActive) => Post("ActiveCode", userActive);

        public Task<objResult> SendRequestActiveCode(UserActiveViewModel userActive) => Post("RequestActiveCode", userActive);

        public Task<objResult> SendNewPassword(string email) => Post("NewPassword", new { Email = email });

        public Task<objResult> ChangePassword(string oldPassword, string newPassword, string confirmPassword, string token) =>
            Post("ChangePassword", new { OldPassword = oldPassword, NewPassword = newPassword, ConfirmPassword = confirmPassword }, token);

        /// <summary>Sends the avatar's PNG bytes (null keeps the old avatar) and the full name.</summary>
        public Task<objResult> UpdateProfile(byte[] avatar, string fullName, string token) =>
            Post("UpdateProfile", new { Avatar = avatar, FullName = fullName }, token);

        /// <summary>The saved emergency contact, or null when there is none.</summary>
        public Task<EmergencyOptionViewModel> EmergencyOptionInfo() => Client.GetJsonAsync<EmergencyOptionViewModel>(Action("EmergencyOption"), null);

        public Task<bool> UpdateEmergencyOption(string contactName, string phoneNumber, string token) =>
            Client.PostJsonAsync(Action("EmergencyOption"), new EmergencyOptionViewModel { ContactName = contactName, PhoneNumber = phoneNumber }, token);

        public Task<objResult> RequestAttach(RequestAttachModels request) => Post("RequestAttach", request);
    }
}
