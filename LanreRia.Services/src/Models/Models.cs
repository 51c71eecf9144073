/*
 * The backend's data shapes, as the pages and services read and send them with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LanreRia.Models
{
    /// <summary>
    /// Only CircleId and Name are non-nullable, so JSON that lacks the other fields leaves them
    /// null. CreatedBy is an int, like the userId of ICircleService.GetCircleByUser.
    /// </summary>
    public class ud_BELRINOCircle
    {
        public Guid CircleId { get; set; }
        public string Name { get; set; }
        public int? Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
    }

    /// <summary>
    /// CircleUserService.Update posts this object, with the circle's id also placed in the route as
    /// the action.
    /// </summary>
    public class ud_BELRINOCircleUser
    {
        public Guid CircleId { get; set; }
        public int UserId { get; set; }
        public int? Status { get; set; }
    }

    /// <summary>
    /// Both Block and Unblock of CircleUserService post this shape, which carries only the friend's
    /// int id.
    /// </summary>
    public class ud_BELRINOBlockFriend
    {
        public int FriendId { get; set; }
    }

    public class ud_BELRINOCmonEvaGroup
    {
        public int GroupId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// EvaluationRepository fills these locally: ids 1–27, GroupId 1–3, and a ParentId only for the
    /// three evaluations under Accessibility.
    /// </summary>
    public class ud_BELRINOCmonEvaluation
    {
        public int EvaluationId { get; set; }
        public int GroupId { get; set; }
        public int? ParentId { get; set; }
        public string Name { get; set; }
    }

    public class ud_BELRINONotification
    {
        public Guid NotificationId { get; set; }
        /// <summary>1 is a friend request, whose ReferenceId is the circle it invites to.</summary>
        public int? Type { get; set; }
        /// <summary>1 is unread.</summary>
        public int? Status { get; set; }
        public Guid? ReferenceId { get; set; }
        public int? ToUser { get; set; }
        public string Message { get; set; }
        public DateTime? CreatedDate { get; set; }
        /// <summary>
        /// ViewAction is a plain bool, so a reply without it reads as false.
        /// </summary>
        public bool ViewAction { get; set; }
    }

    public class ud_BELRINODevice
    {
        public int UserId { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// OS is a plain int. MobileOS at the end numbers its members 1–3, so an unset OS of 0
        /// matches none of them.
        /// </summary>
        public int OS { get; set; }
        public string DeviceCode { get; set; }
    }

    public class ud_BELRINOHide
    {
        public Guid WallId { get; set; }
    }

    public class ud_BELRINOReport
    {
        public Guid WallId { get; set; }
    }

    public class ud_BELRINOLocation
    {
        public int CreatedBy { get; set; }
        public string Name { get; set; }
        public string GooglePlaceId { get; set; }
        public string FormattedAddress { get; set; }
        /// <summary>
        /// These are non-nullable doubles, so a missing coordinate reads as 0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Vicinity { get; set; }
        public string Type { get; set; }
    }

    public class ud_BELRINOSafetyScore
    {
        public string GooglePlaceId { get; set; }
        /// <summary>
        /// Newtonsoft.Json maps by property name, so the JSON key for this list must be exactly
        /// ud_BELRINOSafetyScoreDetail.
        /// </summary>
        public List<ud_BELRINOSafetyScoreDetail> ud_BELRINOSafetyScoreDetail { get; set; }
    }

    public class ud_BELRINOSafetyScoreDetail
    {
        public int EvaluationId { get; set; }
        /// <summary>
        /// Score is nullable, as CEvaluation.Score is; CEvaluation.ClearContent sets it to null.
        /// </summary>
        public int? Score { get; set; }
    }

    public class ud_BELRINOSafetyScoreHistory_GetByUser_Result
    {
        public string GooglePlaceId { get; set; }
        public string PlaceName { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    /// <summary>How many ratings of one score an evaluation got at a place.</summary>
    public class ud_BELRINOCommentCount_Result
    {
        public int EvaluationId { get; set; }
        public int GroupId { get; set; }
        public int? Score { get; set; }
        /// <summary>
        /// There is one row per evaluation and score pair. For example, three ratings of score 2
        /// for evaluation 5 give a row with Score 2 and CountScore 3.
        /// </summary>
        public int? CountScore { get; set; }
    }

    /// <summary>The same count for the ratings of one wall post.</summary>
    public class ud_BELRINOCountScoreById_Result
    {
        public int EvaluationId { get; set; }
        public int GroupId { get; set; }
        public int? Score { get; set; }
        /// <summary>
        /// This has the same fields as ud_BELRINOCommentCount_Result; WallModels.Scores carries it
        /// for a single post.
        /// </summary>
        public int? CountScore { get; set; }
    }

    public class SafetyScoreDetail
    {
        public int EvaluationId { get; set; }
        public int GroupId { get; set; }
        public int? RedScore { get; set; }
        public int? YellowScore { get; set; }
        public int? GreenScore { get; set; }
    }

    public class SafetyScoreModels
    {
        public ud_BELRINOSafetyScore SafetyScore { get; set; }
        public string GooglePlaceId { get; set; }
        public string Comment { get; set; }
        public bool IsPrivate { get; set; }
        public bool Email2Org { get; set; }
        public List<AttachmentModels> Attachments { get; set; }
    }

    /// <summary>
    /// CPhoto holds the same three fields and opens a detail page only when FilePath is set.
    /// </summary>
    public class AttachmentModels
    {
        public string FileName { get; set; }
        public byte[] FileByte { get; set; }
        public string FilePath { get; set; }
    }

    public class WallModels
    {
        public Guid WallId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string AvatarUrl { get; set; }
        public string PlaceName { get; set; }
        public string GooglePlaceId { get; set; }
        public DateTime? CreatedDate { get; set; }
        /// <summary>
        /// Neither list has an initializer, so a reply without Scores or Attachments leaves them
        /// null, unlike RootObject.results.
        /// </summary>
        public List<ud_BELRINOCountScoreById_Result> Scores { get; set; }
        public List<AttachmentModels> Attachments { get; set; }
    }

    public class ud_BELRINOLocationComment
    {
        public string Comment { get; set; }
        public DateTime? CreatedDate { get; set; }
    }

    public class CommentModels
    {
        public string FullName { get; set; }
        public string AvatarUrl { get; set; }
        public ud_BELRINOLocationComment LocationComment { get; set; }
        public List<AttachmentModels> Attachments { get; set; }
    }

    /// <summary>
    /// ICircleService.SendAlert sends this shape; Location is free text, not coordinates.
    /// </summary>
    public class AlertModels
    {
        public Guid CircleId { get; set; }
        public string Location { get; set; }
    }

    public class LocationUserEmailModels
    {
        public string GooglePlaceId { get; set; }
        /// <summary>1 when the user wants updates about the place, 2 when not.</summary>
        public int Status { get; set; }
    }

    public class UserInfoViewModel
    {
        /// <summary>
        /// UserId is a string here, while GetCircleByUser and the ud_ models use int, so callers
        /// must convert between the two.
        /// </summary>
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string AvatarUrl { get; set; }
    }

    /// <summary>
    /// AccountService sends this shape both to submit an activation code and to ask for a new one.
    /// </summary>
    public class UserActiveViewModel
    {
        public string UserName { get; set; }
        public string ActiveCode { get; set; }
    }

    /// <summary>
    /// AccountService uses this one shape both as the reply of the EmergencyOption GET and as the
    /// body of its POST.
    /// </summary>
    public class EmergencyOptionViewModel
    {
        public string ContactName { get; set; }
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Every field is a string, Birthday included, and AccountService.RequestAttach posts the
    /// object unchanged.
    /// </summary>
    public class RequestAttachModels
    {
        public string Birthday { get; set; }
        public string Gender { get; set; }
        public string IC { get; set; }
        public string Address { get; set; }
        public string Job { get; set; }
        public string Reason { get; set; }
    }

    public class MediaFile
    {
        public string Path { get; set; }
        public Stream Source { get; set; }
    }
}

namespace LanreRia.Models.Model
{
    /// <summary>
    /// The explicit values start at 1, so default(MobileOS) is 0, which is no named member.
    /// </summary>
    public enum MobileOS { Android = 1, iOS = 2, WindowsPhone = 3 }
}
