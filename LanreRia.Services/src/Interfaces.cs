/*
 * The contracts of the REST clients and of the platform services that the host hands in through DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanreRia.Models;

namespace LanreRia.Services
{
    /// <summary>
    /// Circles are listed by an int user id but addressed by Guid, the type of
    /// ud_BELRINOCircle.CircleId.
    /// </summary>
    public interface ICircleService
    {
        Task<List<objCircle>> GetCircleByUser(int userId);
        Task<bool> AddNewCircle(ud_BELRINOCircle item);
        Task<bool> SendAlert(AlertModels alert);
        Task<bool> Update(Guid id, ud_BELRINOCircle obj);
    }

    public interface IWallService
    {
        Task<List<WallModels>> GetWall(string circleId, bool? isDown, Guid? currentId, int? limit);
        /// <summary>
        /// Hide and Report each take an object whose only field is the WallId of a wall post.
        /// </summary>
        Task<bool> Hide(ud_BELRINOHide obj);
        Task<bool> Report(ud_BELRINOReport obj);
    }

    /// <summary>
    /// This one argument type, carrying a single notification, serves the events of both
    /// INotificationService and ILocationUserEmailService.
    /// </summary>
    public interface INotificationEventArgs
    {
        ud_BELRINONotification Notification { get; }
    }

    public interface INotificationService
    {
        event EventHandler<INotificationEventArgs> onRecieve;
        Task<List<ud_BELRINONotification>> GetList();
        Task<bool> PostRead(ud_BELRINONotification notification);
        Task<bool> PostAcceptFriend(ud_BELRINONotification notification);
    }

    public interface ILocationUserEmailService
    {
        event EventHandler<INotificationEventArgs> onRecieve;
        Task<bool> Post(LocationUserEmailModels locationUserEmailModels);
    }

    /// <summary>The screen; nothing of it is read.</summary>
    public interface IDisplay { }

    public interface IPhoneService
    {
        void DialNumber(string number);
    }

    /// <summary>
    /// Both methods hand back a MediaFile with a Path and an open Source stream.
    /// </summary>
    public interface IMediaPicker
    {
        Task<MediaFile> TakePhotoAsync();
        Task<MediaFile> SelectPhotoAsync();
    }

    public interface IDeviceService
    {
        IPhoneService PhoneService { get; }
        IMediaPicker MediaPicker { get; }
        string GetIdentifier();
    }

    /// <summary>
    /// The lowercase lat and lng match the coordinate names of Location in the place models.
    /// </summary>
    public interface ILocationEventArgs
    {
        double lat { get; }
        double lng { get; }
    }

    /// <summary>
    /// ObtainMyLocation returns nothing, so the position arrives only through locationObtained. A
    /// handler must be attached before the call.
    /// </summary>
    public interface ILocationService
    {
        event EventHandler<ILocationEventArgs> locationObtained;
        void ObtainMyLocation();
    }

    /// <summary>
    /// Likewise, selectPicture returns nothing and the picked image reaches callers only through
    /// ImageSelected.
    /// </summary>
    public interface IPickImageService
    {
        event EventHandler<ImageSourceEventArgs> ImageSelected;
        void selectPicture();
    }
}
