// Stand-in for the Facebook SDK (Facebook.Unity), written from the game's callers and what a sign-in wrapper needs:
// nobody is logged in, and login, share and invite answer cancelled, unless a test's own call, FB.SetUserForTest,
// sets a user. Every call is recorded on the host's log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
    }

    /// <summary>
    /// This token keeps only a user id, while the SDK's AccessToken also carries the token string,
    /// permissions and expiry time.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }

    internal sealed class Result : ILoginResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }
        public string RequestID { get; set; }

        public static Result Cancel()
        {
            return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }
    }

    public static class FB
    {
        private static string testUser;
        private static int answers;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>For tests only: login succeeds as this user, share and invite succeed; null forgets the user and logs out.</summary>
        public static void SetUserForTest(string userId)
        {
            testUser = userId;
            if (userId == null)
                AccessToken.CurrentAccessToken = null;
        }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            Engine.Record("facebook: init");
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// No dialog is shown and the permissions are only logged, never checked. With a test user
        /// set, login succeeds at once and sets CurrentAccessToken; otherwise it answers cancelled
        /// and leaves the current token as it was.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string asked = "facebook: login [" + string.Join(", ", permissions ?? Enumerable.Empty<string>()) + "]";
            Result result;
            if (testUser == null)
            {
                result = Result.Cancel();
                Engine.Record(asked + " -> cancelled");
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(testUser);
                result = new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = "{\"user_id\":\"" + testUser + "\"}" };
                Engine.Record(asked + " -> logged in as " + testUser);
            }
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Engine.Record("facebook: logout");
        }

        /// <summary>
        /// toId, linkCaption, picture and mediaSource are ignored and no share dialog opens. The
        /// answer counter is shared with AppRequest, so for test user "u" a share followed by a
        /// request gives "u_post1" and then "request2".
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            string asked = "facebook: share '" + linkName + "' " + link + " '" + linkDescription + "'";
            Result result;
            if (testUser == null)
            {
                result = Result.Cancel();
                Engine.Record(asked + " -> cancelled");
            }
            else
            {
                string postId = testUser + "_post" + (++answers);
                result = new Result { PostId = postId, RawResult = "{\"post_id\":\"" + postId + "\"}" };
                Engine.Record(asked + " -> post " + postId);
            }
            callback?.Invoke(result);
        }

        public static void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            string asked = "facebook: app request '" + title + "' '" + message + "'";
            Result result;
            if (testUser == null)
            {
                result = Result.Cancel();
                Engine.Record(asked + " -> cancelled");
            }
            else
            {
                string requestId = "request" + (++answers);
                result = new Result { RequestID = requestId, RawResult = "{\"request\":\"" + requestId + "\"}" };
                Engine.Record(asked + " -> request " + requestId);
            }
            callback?.Invoke(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Engine.Record("facebook: event " + logEvent
                + (valueToSum.HasValue ? " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + Describe(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Engine.Record("facebook: purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Describe(parameters));
        }

        private static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return "";
            return " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
        }
    }
}
