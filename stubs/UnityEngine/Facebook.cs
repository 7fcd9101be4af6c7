// Stand-in for the Facebook SDK's sign-in and Graph API. The account is a JSON file named by the setting
// FB_ACCOUNT: {"id", "name", "friends": [{"id", "name", "score"?}]}. Sign-in succeeds when that file can be
// read, else the login is cancelled; FB.API answers from the account, and errors when not logged in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST }

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public Texture2D Texture { get; set; }
	}

	public static class FB
	{
		static JsonElement account;
		static int? keptScore;

		public static bool IsLoggedIn { get; private set; }

		/// <summary>
		/// The permissions are ignored and the callback runs before this method returns, unlike the
		/// SDK, which asks for those permissions in a dialog and answers later.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			try
			{
				account = JsonDocument.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("FB_ACCOUNT") ?? "")).RootElement;
				IsLoggedIn = true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is JsonException) { }
			callback(new Result { RawResult = IsLoggedIn ? "{}" : null, Error = IsLoggedIn ? null : "Login cancelled" });
		}

		public static void LogOut() { IsLoggedIn = false; keptScore = null; }

		/// <summary>
		/// The callback runs at once, inside this call, unlike the SDK, which answers a Graph
		/// request later, when the web request completes.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			callback(IsLoggedIn ? Answer(query.Split('?')[0], method, formData) : new Result { Error = "Not logged in" });
		}

		static Result Answer(string path, HttpMethod method, IDictionary<string, string> formData)
		{
			var friends = account.TryGetProperty("friends", out JsonElement f) ? f.EnumerateArray().ToList() : new List<JsonElement>();
			string id = account.GetProperty("id").GetString(), name = account.GetProperty("name").GetString();
			if (method == HttpMethod.POST && path == "/me/scores")
			{
				keptScore = int.Parse(formData["score"]);
				return Raw(new { success = true });
			}
			if (method == HttpMethod.POST) return new Result { Error = "Unsupported request " + path };
			if (path == "/me") return Raw(new { id, name });
			if (path == "/me/friends") return Raw(new { data = friends.Select(x => new { id = x.GetProperty("id").GetString(), name = x.GetProperty("name").GetString() }) });
			if (path == "/app/scores")
			{
				var scores = friends.Where(x => x.TryGetProperty("score", out _))
					.Select(x => (id: x.GetProperty("id").GetString(), name: x.GetProperty("name").GetString(), score: x.GetProperty("score").GetInt32())).ToList();
				if (keptScore.HasValue) scores.Add((id, name, keptScore.Value));
				return Raw(new { data = scores.OrderByDescending(s => s.score).Select(s => new { user = new { s.id, s.name }, s.score }) });
			}
			if (path.EndsWith("/picture")) return new Result { RawResult = "", Texture = new Texture2D(128, 128) { name = "picture of " + path.Split('/')[1] } };
			return new Result { Error = "Unsupported request " + path };
		}

		static Result Raw(object value) { return new Result { RawResult = JsonSerializer.Serialize(value) }; }

		public static class Mobile
		{
			/// <summary>
			/// No dialog is shown and success is reported at once, unlike the SDK, which opens an
			/// invite dialog and reports when the user closes it.
			/// </summary>
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IResult> callback)
			{
				Console.WriteLine("[facebook] invite to " + appLinkUrl + " with " + previewImageUrl);
				callback(new Result { RawResult = "{}" });
			}
		}
	}
}
