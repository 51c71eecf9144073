/*
 * Stand-in for the app's backend and the outside place search, written from what the app's clients send and read.
 * It listens on 127.0.0.1 (port 5080 unless --urls says otherwise), keeps its data in memory and starts with a few
 * users, circles, places and ratings. A signed-up user is activated with the code printed to the console, as a mail
 * would carry it; a forgotten password is replaced by one printed the same way. The caller is the user of the
 * Bearer token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace LanreRia.Server
{
    public class User
    {
        public int Id;
        public string UserName, Password, FullName, Avatar, ActiveCode, Token;
        public bool Active;
        public EmergencyOptionViewModel Emergency;
        /// <summary>null: never asked to inform the organisation; false: asked; true: granted.</summary>
        public bool? AttachGranted;
        public HashSet<int> Blocked = new HashSet<int>();
        public HashSet<Guid> Hidden = new HashSet<Guid>();
    }

    public class Member
    {
        public Guid CircleId;
        public int UserId;
        /// <summary>0 invited, 1 in the circle.</summary>
        public int Status;
    }

    public class Rating
    {
        public Guid Id = Guid.NewGuid();
        public int UserId;
        public string PlaceId, Comment;
        public bool IsPrivate;
        public DateTime Created = DateTime.Now;
        public List<ud_BELRINOSafetyScoreDetail> Details = new List<ud_BELRINOSafetyScoreDetail>();
        public List<string> Files = new List<string>();
    }

    public class Backend
    {
        readonly object gate = new object();
        public readonly List<User> Users = new List<User>();
        public readonly List<ud_BELRINOCircle> Circles = new List<ud_BELRINOCircle>();
        public readonly List<Member> Members = new List<Member>();
        public readonly List<ud_BELRINONotification> Notifications = new List<ud_BELRINONotification>();
        public readonly List<Result> Places = new List<Result>();
        public readonly List<Rating> Ratings = new List<Rating>();
        public readonly List<Guid> Reports = new List<Guid>();
        public readonly List<object> Received = new List<object>();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        readonly Dictionary<int, int> groupOf = new EvaluationRepository().ToDictionary(e => e.EvaluationId, e => e.GroupId);
        readonly Random random = new Random();

        public static WebApplication Create(string[] args, Backend backend)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            backend.Seed().Map(app);
            return app;
        }

        string NewCode() => random.Next(100000, 999999).ToString();

        public User AddUser(string userName, string password, string fullName, bool active)
        {
            var user = new User { Id = Users.Count + 1, UserName = userName, Password = password, FullName = fullName, Active = active, ActiveCode = NewCode() };
            Users.Add(user);
            return user;
        }

        public ud_BELRINOCircle AddCircle(string name, User creator, params User[] others)
        {
            var circle = new ud_BELRINOCircle { CircleId = Guid.NewGuid(), Name = name, CreatedBy = creator.Id, CreatedDate = DateTime.Now, Status = 1 };
            Circles.Add(circle);
            foreach (var user in others.Prepend(creator))
                Members.Add(new Member { CircleId = circle.CircleId, UserId = user.Id, Status = 1 });
            return circle;
        }

        void AddPlace(string id, string name, string type, double lat, double lng, string address) =>
            Places.Add(new Result
            {
                place_id = id, name = name, types = new List<string> { type, "establishment" }, formatted_address = address, vicinity = address,
                geometry = new Geometry { location = new Location { lat = lat, lng = lng } }
            });

        Backend Seed()
        {
            var alice = AddUser("alice@example.com", "alice123", "Alice Nguyen", true);
            var bob = AddUser("bob@example.com", "bob123", "Bob Tran", true);
            var carol = AddUser("carol@example.com", "carol123", "Carol Le", true);
            AddCircle("Friends", alice, bob);
            AddCircle("Co-Worker", bob, carol);
            AddPlace("p-hospital", "Bach Mai Hospital", "hospital", 21.0010, 105.8410, "78 Giai Phong, Hanoi");
            AddPlace("p-pharmacy", "Long Chau Pharmacy", "pharmacy", 21.0035, 105.8420, "12 Giai Phong, Hanoi");
            AddPlace("p-bank", "Vietcombank Kim Lien", "bank", 21.0050, 105.8380, "2 Kim Lien, Hanoi");
            AddPlace("p-restaurant", "Pho Thin", "restaurant", 21.0180, 105.8550, "13 Lo Duc, Hanoi");
            AddPlace("p-gas", "Petrolimex Station 5", "gas_station", 21.0100, 105.8300, "Dai Co Viet, Hanoi");
            AddPlace("p-hotel", "Hanoi Lake Hotel", "lodging", 21.0285, 105.8520, "1 Hang Bai, Hanoi");
            AddPlace("p-cinema", "National Cinema Center", "movie_theater", 21.0150, 105.8260, "87 Lang Ha, Hanoi");
            AddPlace("p-far-hospital", "Ho Chi Minh City Hospital", "hospital", 10.7760, 106.7000, "District 1, Ho Chi Minh City");
            for (int i = 1; i <= 12; i++)
                Ratings.Add(new Rating
                {
                    UserId = bob.Id, PlaceId = Places[i % 7].place_id, Comment = "Visit " + i + ": well lit and friendly staff", Created = DateTime.Now.AddHours(-i),
                    Details = { new ud_BELRINOSafetyScoreDetail { EvaluationId = 1 + i % 6, Score = 1 + i % 3 } }
                });
            return this;
        }

        User Caller(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            return token == null ? null : Users.FirstOrDefault(u => u.Token == token);
        }

        static objResult Fail(string message, string code = null) => new objResult { isSuccess = false, message = message, errorCode = code };
        static objResult Ok(string message) => new objResult { isSuccess = true, message = message };

        /// <summary>Runs handler with the caller under the lock; no valid token answers 401.</summary>
        void Authed<TBody>(WebApplication app, string path, Func<User, TBody, HttpContext, IResult> handler) =>
            app.MapPost(path, (TBody body, HttpContext context) => Locked(context, user => handler(user, body, context)));

        IResult Locked(HttpContext context, Func<User, IResult> handler)
        {
            lock (gate)
            {
                var user = Caller(context);
                return user == null ? Results.Unauthorized() : handler(user);
            }
        }

        void Get(WebApplication app, string path, Func<User, HttpContext, IResult> handler) =>
            app.MapGet(path, (HttpContext context) => Locked(context, user => handler(user, context)));

        static string Query(HttpContext context, string name) => context.Request.Query[name].ToString();

        void Map(WebApplication app)
        {
            MapAccount(app);
            MapCircles(app);
            MapWall(app);
            MapRatings(app);
            MapPlaces(app);
            foreach (var folder in new[] { "Avatar", "Attachments", "Attachments_sd" })
                app.MapGet(folder + "/{file}", (string file) =>
                {
                    lock (gate)
                        return Files.TryGetValue(file, out var bytes) ? Results.Bytes(bytes, "image/png") : Results.NotFound();
                });
        }

        void MapAccount(WebApplication app)
        {
            app.MapPost("api/Account/Login", (LoginBody body) =>
            {
                lock (gate)
                {
                    var user = Users.FirstOrDefault(u => string.Equals(u.UserName, body.UserName, StringComparison.OrdinalIgnoreCase));
                    if (user == null || user.Password != body.Password)
                        return Fail("Incorrect user name or password");
                    if (!user.Active)
                        return Fail("Please activate your account with the code sent to your email", "invalid_active");
                    user.Token = Guid.NewGuid().ToString("N");
                    return new objResult { isSuccess = true, token = user.Token };
                }
            });
            Get(app, "api/Account/UserInfo", (user, context) =>
                Results.Json(new UserInfoViewModel { UserId = user.Id.ToString(), UserName = user.UserName, FullName = user.FullName, AvatarUrl = user.Avatar }));
            Authed<object>(app, "api/Account/Logout", (user, body, context) => { user.Token = null; return Results.Ok(); });
            app.MapPost("api/Account/SignUp", (SignUpBody body) =>
            {
                lock (gate)
                {
                    if (string.IsNullOrEmpty(body.Email) || !Regex.IsMatch(body.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                        return Fail("Please input a valid email");
                    if (string.IsNullOrEmpty(body.Password) || body.Password != body.ConfirmPassword)
                        return Fail("Password and confirm password do not match");
                    if (Users.Any(u => string.Equals(u.UserName, body.Email, StringComparison.OrdinalIgnoreCase)))
                        return Fail("This email is already registered");
                    var user = AddUser(body.Email, body.Password, body.FullName, false);
                    Console.WriteLine($"[mail to {user.UserName}] activation code: {user.ActiveCode}");
                    return Ok("");
                }
            });
            app.MapPost("api/Account/ActiveCode", (UserActiveViewModel body) =>
            {
                lock (gate)
                {
                    var user = Users.FirstOrDefault(u => string.Equals(u.UserName, body.UserName, StringComparison.OrdinalIgnoreCase));
                    if (user == null || user.ActiveCode != body.ActiveCode?.Trim())
                        return Fail("The activation code is wrong");
                    user.Active = true;
                    return Ok("Your account is activated");
                }
            });
            app.MapPost("api/Account/RequestActiveCode", (UserActiveViewModel body) =>
            {
                lock (gate)
                {
                    var user = Users.FirstOrDefault(u => string.Equals(u.UserName, body.UserName, StringComparison.OrdinalIgnoreCase));
                    if (user == null || user.Active)
                        return Fail("There is no account waiting for activation with this email");
                    user.ActiveCode = NewCode();
                    Console.WriteLine($"[mail to {user.UserName}] activation code: {user.ActiveCode}");
                    return Ok("A new activation code has been sent to your email");
                }
            });
            app.MapPost("api/Account/NewPassword", (SignUpBody body) =>
            {
                lock (gate)
                {
                    var user = Users.FirstOrDefault(u => string.Equals(u.UserName, body.Email, StringComparison.OrdinalIgnoreCase));
                    if (user == null)
                        return Fail("Your input is wrong. Please make sure that you are input right email address");
                    user.Password = "pw" + NewCode();
                    Console.WriteLine($"[mail to {user.UserName}] new password: {user.Password}");
                    return Ok("A new password has been sent to your mail account");
                }
            });
            Authed<PasswordBody>(app, "api/Account/ChangePassword", (user, body, context) =>
            {
                if (body.OldPassword != user.Password)
                    return Results.Json(Fail("The current password is wrong"));
                if (string.IsNullOrEmpty(body.NewPassword) || body.NewPassword != body.ConfirmPassword)
                    return Results.Json(Fail("Password and confirm password do not match"));
                user.Password = body.NewPassword;
                return Results.Json(Ok("Your password is changed"));
            });
            Authed<ProfileBody>(app, "api/Account/UpdateProfile", (user, body, context) =>
            {
                if (string.IsNullOrWhiteSpace(body.FullName))
                    return Results.Json(Fail("Your input is empty. Please input full name"));
                user.FullName = body.FullName.Trim();
                if (body.Avatar != null && body.Avatar.Length > 0)
                {
                    user.Avatar = "user" + user.Id + "-" + NewCode() + ".png";
                    Files[user.Avatar] = body.Avatar;
                }
                return Results.Json(Ok("Your profile is saved"));
            });
            Get(app, "api/Account/EmergencyOption", (user, context) => user.Emergency == null ? Results.NotFound() : Results.Json(user.Emergency));
            Authed<EmergencyOptionViewModel>(app, "api/Account/EmergencyOption", (user, body, context) =>
            {
                if (string.IsNullOrWhiteSpace(body.ContactName) || !Regex.IsMatch(body.PhoneNumber ?? "", @"^[0-9]+$"))
                    return Results.BadRequest();
                user.Emergency = body;
                return Results.Ok();
            });
            Authed<RequestAttachModels>(app, "api/Account/RequestAttach", (user, body, context) =>
            {
                user.AttachGranted = false;
                Received.Add(body);
                return Results.Json(Ok(""));
            });
            foreach (var path in new[] { "api/Device", "api/LocationUserEmail", "api/Location" })
                Authed<Dictionary<string, object>>(app, path, (user, body, context) => { Received.Add(body); return Results.Ok(); });
        }

        bool IsMember(int userId, Guid circleId, int status = 1) => Members.Any(m => m.CircleId == circleId && m.UserId == userId && m.Status == status);

        static bool ValidCircleName(string name) => !string.IsNullOrWhiteSpace(name) && Regex.IsMatch(name, @"^[\p{L}\p{N} '\-]+$");

        void Notify(int toUser, int type, Guid? reference, string message) =>
            Notifications.Add(new ud_BELRINONotification
            {
                NotificationId = Guid.NewGuid(), ToUser = toUser, Type = type, Status = 1, ReferenceId = reference, Message = message, CreatedDate = DateTime.Now
            });

        void MapCircles(WebApplication app)
        {
            Get(app, "api/Circle", (user, context) => Results.Json(Circles.Where(c => IsMember(user.Id, c.CircleId))
                .Select(c => new objCircle { CircleId = c.CircleId, Name = c.Name, Status = c.Status, CreatedBy = c.CreatedBy, CreatedDate = c.CreatedDate, CanEdit = c.CreatedBy == user.Id })));
            Authed<ud_BELRINOCircle>(app, "api/Circle", (user, body, context) =>
            {
                if (!ValidCircleName(body.Name) || Circles.Any(c => IsMember(user.Id, c.CircleId) && string.Equals(c.Name, body.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Results.BadRequest();
                AddCircle(body.Name.Trim(), user);
                return Results.Ok();
            });
            app.MapPut("api/Circle/{id}", (Guid id, ud_BELRINOCircle body, HttpContext context) => Locked(context, user =>
            {
                var circle = Circles.FirstOrDefault(c => c.CircleId == id && c.CreatedBy == user.Id);
                if (circle == null || !ValidCircleName(body.Name))
                    return Results.BadRequest();
                circle.Name = body.Name.Trim();
                return Results.Ok();
            }));
            Authed<AlertModels>(app, "api/Circle/SendAlert", (user, body, context) =>
            {
                if (!IsMember(user.Id, body.CircleId))
                    return Results.BadRequest();
                foreach (var member in Members.Where(m => m.CircleId == body.CircleId && m.Status == 1 && m.UserId != user.Id))
                    Notify(member.UserId, 2, body.CircleId, user.FullName + " needs help at " + body.Location);
                Console.WriteLine($"[alert] {user.FullName} at {body.Location}");
                return Results.Ok();
            });
            Get(app, "api/CircleUser", (user, context) =>
            {
                var circleId = Guid.Parse(Query(context, "circleId"));
                var circle = Circles.FirstOrDefault(c => c.CircleId == circleId);
                if (circle == null || !IsMember(user.Id, circleId))
                    return Results.NotFound();
                return Results.Json(Members.Where(m => m.CircleId == circleId && m.Status == 1).Select(m => Users[m.UserId - 1]).Select(u => new objPeopleInCircle
                {
                    UserId = u.Id, Name = u.UserName, FullName = u.FullName, AvatarUrl = u.Avatar, Status = 1, CircleId = circleId, CircleName = circle.Name,
                    IsAdmin = circle.CreatedBy == u.Id ? 1 : 0, IsBlocked = user.Blocked.Contains(u.Id)
                }));
            });
            Get(app, "api/CircleUser/Suggest", (user, context) =>
            {
                var keyword = Query(context, "keyword");
                return Results.Json(Users.Where(u => u.Id != user.Id && u.Active && (u.UserName.Contains(keyword, StringComparison.OrdinalIgnoreCase)
                    || (u.FullName ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase)))
                    .Select(u => new objAutoSuggestPeople { UserId = u.Id, Name = u.FullName, LoginName = u.UserName, FullName = u.FullName, Email = u.UserName, AvatarUrl = u.Avatar }));
            });
            Authed<objPeopleInCircle>(app, "api/CircleUser/Add", (user, body, context) =>
            {
                var circle = Circles.FirstOrDefault(c => c.CircleId == body.CircleId);
                if (circle == null || !IsMember(user.Id, circle.CircleId) || body.UserId < 1 || body.UserId > Users.Count
                    || Members.Any(m => m.CircleId == circle.CircleId && m.UserId == body.UserId))
                    return Results.BadRequest();
                Members.Add(new Member { CircleId = circle.CircleId, UserId = body.UserId, Status = 0 });
                Notify(body.UserId, 1, circle.CircleId, user.FullName + " invites you to the circle " + circle.Name);
                return Results.Ok();
            });
            Authed<ud_BELRINOBlockFriend>(app, "api/CircleUser/Block", (user, body, context) => user.Blocked.Add(body.FriendId) ? Results.Ok() : Results.BadRequest());
            Authed<ud_BELRINOBlockFriend>(app, "api/CircleUser/Unblock", (user, body, context) => user.Blocked.Remove(body.FriendId) ? Results.Ok() : Results.BadRequest());
            app.MapPost("api/CircleUser/{circleId}", (Guid circleId, ud_BELRINOCircleUser body, HttpContext context) => Locked(context, user =>
            {
                var circle = Circles.FirstOrDefault(c => c.CircleId == circleId);
                var userId = body.UserId == 0 ? user.Id : body.UserId;
                // Only the circle's creator removes others; anyone may leave.
                if (circle == null || body.Status != 2 || !IsMember(user.Id, circleId) || (userId != user.Id && circle.CreatedBy != user.Id))
                    return Results.BadRequest();
                return Members.RemoveAll(m => m.CircleId == circleId && m.UserId == userId) > 0 ? Results.Ok() : Results.BadRequest();
            }));
            Get(app, "api/Notification", (user, context) =>
                Results.Json(Notifications.Where(n => n.ToUser == user.Id).OrderByDescending(n => n.CreatedDate)));
            Authed<ud_BELRINONotification>(app, "api/Notification/Read", (user, body, context) =>
            {
                foreach (var n in Notifications.Where(n => n.ToUser == user.Id))
                    n.Status = 0;
                return Results.Ok();
            });
            Authed<ud_BELRINONotification>(app, "api/Notification/FriendRequest", (user, body, context) =>
            {
                var n = Notifications.FirstOrDefault(x => x.NotificationId == body.NotificationId && x.ToUser == user.Id && x.Type == 1);
                var member = n == null ? null : Members.FirstOrDefault(m => m.CircleId == n.ReferenceId && m.UserId == user.Id && m.Status == 0);
                if (member == null)
                    return Results.BadRequest();
                member.Status = 1;
                Notifications.Remove(n);
                return Results.Ok();
            });
        }

        List<ud_BELRINOCountScoreById_Result> Counts(IEnumerable<Rating> ratings) =>
            ratings.SelectMany(r => r.Details).Where(d => d.Score.HasValue && groupOf.ContainsKey(d.EvaluationId))
                .GroupBy(d => (d.EvaluationId, d.Score))
                .Select(g => new ud_BELRINOCountScoreById_Result { EvaluationId = g.Key.EvaluationId, GroupId = groupOf[g.Key.EvaluationId], Score = g.Key.Score, CountScore = g.Count() })
                .OrderBy(c => c.EvaluationId).ThenBy(c => c.Score).ToList();

        List<AttachmentModels> Attachments(Rating r) => r.Files.Select(f => new AttachmentModels { FileName = f, FilePath = f }).ToList();

        /// <summary>The public ratings of the members of a circle, newest first, less those the user hid.</summary>
        List<Rating> WallOf(User user, Guid circleId) =>
            Ratings.Where(r => !r.IsPrivate && IsMember(r.UserId, circleId) && !user.Hidden.Contains(r.Id)).OrderByDescending(r => r.Created).ToList();

        void MapWall(WebApplication app)
        {
            Get(app, "api/Wall", (user, context) =>
            {
                if (!Guid.TryParse(Query(context, "circleId"), out var circleId) || !IsMember(user.Id, circleId))
                    return Results.Json(new List<WallModels>());
                var wall = WallOf(user, circleId);
                int limit = int.TryParse(Query(context, "limit"), out var l) ? l : 10;
                bool isDown = !bool.TryParse(Query(context, "isDown"), out var d) || d;
                int anchor = Guid.TryParse(Query(context, "currentId"), out var currentId) ? wall.FindIndex(r => r.Id == currentId) : -1;
                // Down: the posts after the anchor (older); up: the posts just before it (newer), still newest first.
                var page = anchor < 0 ? wall.Take(limit) : isDown ? wall.Skip(anchor + 1).Take(limit) : wall.Take(anchor).Skip(Math.Max(0, anchor - limit));
                return Results.Json(page.Select(r =>
                {
                    var author = Users[r.UserId - 1];
                    var place = Places.FirstOrDefault(p => p.place_id == r.PlaceId);
                    return new WallModels
                    {
                        WallId = r.Id, Title = place?.name, Body = r.Comment, Name = author.UserName, FullName = author.FullName, AvatarUrl = author.Avatar,
                        PlaceName = place?.name, GooglePlaceId = r.PlaceId, CreatedDate = r.Created, Scores = Counts(new[] { r }), Attachments = Attachments(r)
                    };
                }));
            });
            Authed<ud_BELRINOHide>(app, "api/Wall/Hide", (user, body, context) => user.Hidden.Add(body.WallId) ? Results.Ok() : Results.BadRequest());
            Authed<ud_BELRINOReport>(app, "api/Wall/Report", (user, body, context) =>
            {
                if (!Ratings.Any(r => r.Id == body.WallId))
                    return Results.BadRequest();
                Reports.Add(body.WallId);
                return Results.Ok();
            });
        }

        /// <summary>The ratings of a place that the user may see: the public ones and the user's own.</summary>
        IEnumerable<Rating> Visible(User user, string placeId) => Ratings.Where(r => r.PlaceId == placeId && (!r.IsPrivate || r.UserId == user.Id));

        void MapRatings(WebApplication app)
        {
            Get(app, "api/SafetyScore", (user, context) =>
            {
                var mine = Ratings.Where(r => r.UserId == user.Id && r.PlaceId == Query(context, "googlePlaceId")).OrderByDescending(r => r.Created).FirstOrDefault();
                return mine == null ? Results.NotFound() : Results.Json(new ud_BELRINOSafetyScore { GooglePlaceId = mine.PlaceId, ud_BELRINOSafetyScoreDetail = mine.Details });
            });
            Authed<SafetyScoreModels>(app, "api/SafetyScore", (user, body, context) =>
            {
                var details = body.SafetyScore?.ud_BELRINOSafetyScoreDetail?.Where(d => d.Score is >= 1 and <= 3 && groupOf.ContainsKey(d.EvaluationId)).ToList() ?? new List<ud_BELRINOSafetyScoreDetail>();
                if (string.IsNullOrEmpty(body.GooglePlaceId) || (details.Count == 0 && string.IsNullOrEmpty(body.Comment)))
                    return Results.Json(new ResponseResult { IsSuccess = false, Message = "Nothing to save" });
                // Informing the organisation needs a granted attachment request.
                if (body.Email2Org && user.AttachGranted != true)
                    return Results.Json(new ResponseResult { IsSuccess = true, ErrorCode = user.AttachGranted == false ? "PENDING" : "NONE" });
                var rating = new Rating { UserId = user.Id, PlaceId = body.GooglePlaceId, Comment = body.Comment, IsPrivate = body.IsPrivate, Details = details };
                foreach (var file in body.Attachments ?? new List<AttachmentModels>())
                {
                    var name = rating.Id.ToString("N") + "-" + rating.Files.Count + System.IO.Path.GetExtension(file.FileName ?? ".png");
                    Files[name] = file.FileByte;
                    rating.Files.Add(name);
                }
                Ratings.Add(rating);
                return Results.Json(new ResponseResult { IsSuccess = true, ErrorCode = "SAVED" });
            });
            Get(app, "api/SafetyScore/History", (user, context) =>
            {
                int limit = int.TryParse(Query(context, "limit"), out var l) ? l : 200;
                return Results.Json(Ratings.Where(r => r.UserId == user.Id).OrderByDescending(r => r.Created).Select(r => r.PlaceId).Distinct().Take(limit)
                    .Select(id => Places.FirstOrDefault(p => p.place_id == id)).Where(p => p != null)
                    .Select(p => new ud_BELRINOSafetyScoreHistory_GetByUser_Result { GooglePlaceId = p.place_id, PlaceName = p.name, Latitude = p.geometry.location.lat, Longitude = p.geometry.location.lng }));
            });
            Get(app, "api/Comment/ByLocation", (user, context) =>
                Results.Json(Visible(user, Query(context, "googlePlaceId")).Where(r => !string.IsNullOrEmpty(r.Comment) || r.Files.Count > 0).OrderByDescending(r => r.Created)
                    .Select(r => new CommentModels
                    {
                        FullName = Users[r.UserId - 1].FullName, AvatarUrl = Users[r.UserId - 1].Avatar, Attachments = Attachments(r),
                        LocationComment = new ud_BELRINOLocationComment { Comment = r.Comment, CreatedDate = r.Created }
                    })));
            Get(app, "api/Comment/CountByLocation", (user, context) =>
                Results.Json(Counts(Visible(user, Query(context, "googlePlaceId"))).Select(c => new ud_BELRINOCommentCount_Result
                { EvaluationId = c.EvaluationId, GroupId = c.GroupId, Score = c.Score, CountScore = c.CountScore })));
        }

        public static double DistanceMeters(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double d) => d * Math.PI / 180;
            double a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// A location that is not two comma-separated invariant-culture numbers throws here, and
        /// the request ends in a server error. Google answers such input with an INVALID_REQUEST
        /// status in its JSON body instead.
        /// </summary>
        static (double lat, double lng) ParseLocation(string text)
        {
            var parts = text.Split(',');
            return (double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        void MapPlaces(WebApplication app)
        {
            // Unlike the Google Places nearby search, which needs an API key, ranks results by
            // prominence unless asked otherwise and sends at most 20 results a page with a token
            // for the next page, this stub ignores any key. It keeps the seeded places whose
            // straight-line (haversine) distance is within radius, sorts them nearest first and
            // returns every match in one answer. Here the type "all" matches every place, which
            // Google does not treat as a catch-all type.
            app.MapGet("places/nearbysearch/json", (string location, double radius, string type) =>
            {
                var (lat, lng) = ParseLocation(location);
                lock (gate)
                    return Results.Json(new RootObject
                    {
                        results = Places.Where(p => type == "all" || p.types.Contains(type))
                            .Select(p => (p, d: DistanceMeters(lat, lng, p.geometry.location.lat, p.geometry.location.lng)))
                            .Where(x => x.d <= radius).OrderBy(x => x.d).Select(x => x.p).ToList()
                    });
            });
            app.MapGet("places/details/json", (string placeid) =>
            {
                lock (gate)
                {
                    var place = Places.FirstOrDefault(p => p.place_id == placeid);
                    // An unknown place_id gives a bare HTTP 404 here. Google reports such a
                    // request through a status such as NOT_FOUND or INVALID_REQUEST in its JSON
                    // answer, not through an HTTP error.
                    return place == null ? Results.NotFound() : Results.Json(new RootObjectPlaceDetail { result = place });
                }
            });
            // Google's autocomplete answers an object whose predictions list carries description
            // and place_id. This stub answers a bare JSON array of its own seeded places whose
            // names contain the input anywhere, ignoring case, ordered by distance from location,
            // with title and desc in place of description.
            app.MapGet("places/autocomplete/json", (string input, string location) =>
            {
                var (lat, lng) = ParseLocation(location);
                lock (gate)
                    return Results.Json(Places.Where(p => p.name.Contains(input ?? "", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(p => DistanceMeters(lat, lng, p.geometry.location.lat, p.geometry.location.lng))
                        .Select(p => new ResultTerm { place_id = p.place_id, title = p.name, desc = p.formatted_address }));
            });
        }

        public class LoginBody { public string UserName { get; set; } public string Password { get; set; } }
        public class SignUpBody { public string FullName { get; set; } public string Email { get; set; } public string Password { get; set; } public string ConfirmPassword { get; set; } }
        public class PasswordBody { public string OldPassword { get; set; } public string NewPassword { get; set; } public string ConfirmPassword { get; set; } }
        public class ProfileBody { public byte[] Avatar { get; set; } public string FullName { get; set; } }
    }
}
