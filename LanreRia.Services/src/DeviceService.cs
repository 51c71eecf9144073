/*
 * Registers a device with the backend by posting its model as JSON to the device controller and
 * reporting only whether the reply status was a success.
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

    public class DeviceService : IDeviceService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();
        private const string Controller = "api/Device";

        /// <summary>
        /// Returns false both for a non-success status and for any exception thrown while
        /// serializing or sending. The reply body is not read, so only the status decides the
        /// result. The address is built before the try, so a malformed base address throws instead
        /// of returning false.
        /// </summary>
        public async Task<bool> Post(ud_BELRINODevice item)
        {
            // Controller fills format argument 0 of Constants.RestUrl, and no path or query is
            // appended, so the post goes to the controller's base address.
            Uri uri = new Uri(string.Format(Constants.RestUrl, Controller));

            try
            {
                var json = JsonConvert.SerializeObject(item);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(uri, content);
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {

                return false;
            }
        }


        public string Id
        {
            get { throw new NotImplementedException(); }
        }

        public IDisplay Display
        {
            get { throw new NotImplementedException(); }
        }

        public IPhoneService PhoneService
        {
            get { throw new NotImplementedException(); }
        }

        public string Name
        {
            get { throw new NotImplementedException(); }
        }

        public string FirmwareVersion
        {
            get { throw new NotImplementedException(); }
        }

        public string HardwareVersion
        {
            get { throw new NotImplementedException(); }
        }

        public string Manufacturer
        {
            get { throw new NotImplementedException(); }
        }

        public string LanguageCode
        {
            get { throw new NotImplementedException(); }
        }

        public double TimeZoneOffset
        {
            get { throw new NotImplementedException(); }
        }

        public string TimeZone
        {
            get { throw new NotImplementedException(); }
        }

        public Enums.Orientation Orientation
        {
            get { throw new NotImplementedException(); }
        }

        public IMediaPicker MediaPicker
        {
            get { throw new NotImplementedException(); }
        }

        public string GetIdentifier()
        {
            return "";
        }

        public Task<bool> LaunchUriAsync(Uri uri)
        {
            throw new NotImplementedException();
        }
    }
}
