/*
 * Stand-in for the game's web server and its blob store, which cannot be had here. A plain
 * HttpListener on 127.0.0.1 (port from the command line) that keeps all its state in memory and
 * answers every request that JalraDex.WebServices and Azure.AzureApi send: pingme.html, the
 * Api/*.aspx intents and the blob requests (/<container>/<blob>?token=...). Lists are records
 * joined with "||", fields with "|", as JalraDex.WebConstants splits them.
 *
 *     dotnet run --project stubs/GameServer -- 5080
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
	/// <summary>
	/// A background thread accepts each connection and queues Serve on the thread pool. Serve
	/// merges the URL query and any form-encoded body into one collection, then, under the single
	/// sync lock that guards all the in-memory tables, passes pingme.html and Api/ paths to Answer
	/// and every other path to BlobRequest. Answer serves ping, login, registration and ladder
	/// requests without a token; every other request needs a token issued by login2, and an
	/// unmatched path and intent gets a Failure text. BlobRequest answers 403 for an unknown token,
	/// 201 after a PUT and 404 for an absent blob; otherwise it deletes the blob, returns its data
	/// with Last-Modified for GET, or sends only the length for other methods such as HEAD. Any
	/// exception becomes status 500 with Failure and the message.
	/// </summary>
	public class Server
	{
		const string Failure = "Failure: ";
		static string Join(IEnumerable<string> records) { return string.Join("||", records); }
		static string Fields(params object[] fields) { return string.Join("|", fields); }
		static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		class Message { public long id, time; public string sender, receiver, text, param, icon; }
		class Feedback { public long id; public string author, text, lang, version; public int likes; }
		class Chat { public long time; public string sender, body; }
		class Blob { public byte[] data; public DateTimeOffset modified; }

		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		long nextId = 1;
		readonly Dictionary<string, string> tokens = new Dictionary<string, string>();          // token -> user
		readonly Dictionary<string, string[]> registrations = new Dictionary<string, string[]>(); // regid -> name, mail
		readonly List<Message> messages = new List<Message>();
		readonly List<Feedback> feedbacks = new List<Feedback>();
		readonly HashSet<(string from, string to)> requests = new HashSet<(string, string)>();
		readonly HashSet<(string by, string user)> locks = new HashSet<(string, string)>();
		readonly HashSet<(string, string)> friends = new HashSet<(string, string)>();
		readonly Dictionary<string, string[]> publicData = new Dictionary<string, string[]>(); // user -> name, level, class
		readonly Dictionary<(string user, string slot), long> saveTimes = new Dictionary<(string, string), long>();
		readonly Dictionary<string, List<Chat>> rooms = new Dictionary<string, List<Chat>>();
		readonly Dictionary<string, List<string>> purchases = new Dictionary<string, List<string>>();
		readonly Dictionary<string, Blob> blobs = new Dictionary<string, Blob>();
		/// <summary>Each user's doomstone balance: it starts at zero and nothing here tops it up.</summary>
		public readonly Dictionary<string, int> Balances = new Dictionary<string, int>();

		public int Port { get; private set; }

		public Server(int port)
		{
			Port = port;
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		}

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					try { var context = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(context)); }
					catch (HttpListenerException) { }
					catch (ObjectDisposedException) { }
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop() { listener.Close(); }

		public static void Main(string[] args)
		{
			var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080);
			server.Start();
			Console.WriteLine("Game server stand-in on http://127.0.0.1:{0}/ (Ctrl+C ends it)", server.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		void Serve(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var query = HttpUtility.ParseQueryString(request.Url.Query);
				if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
					using (var reader = new StreamReader(request.InputStream))
						query.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				string path = request.Url.AbsolutePath.Trim('/');
				byte[] body;
				lock (sync)
				{
					if (path.StartsWith("Api/") || path == "pingme.html")
						body = Encoding.UTF8.GetBytes(Answer(path, query));
					else
						body = BlobRequest(request, path, query["token"], response);
				}
				response.OutputStream.Write(body, 0, body.Length);
			}
			catch (Exception e)
			{
				response.StatusCode = 500;
				var text = Encoding.UTF8.GetBytes(Failure + e.Message);
				response.OutputStream.Write(text, 0, text.Length);
			}
			response.Close();
		}

		string Answer(string path, NameValueCollection q)
		{
			string intent = q["intent"];
			switch (path)
			{
				case "pingme.html":
					return "Success";
				case "Api/login.aspx":
					switch (intent)
					{
						case "login2":
							if (string.IsNullOrEmpty(q["username"]) || string.IsNullOrEmpty(q["password"]))
								return Failure + "wrong username or password";
							string token = Guid.NewGuid().ToString("N");
							tokens[token] = q["username"];
							return string.Format("Success Dname:{0} Token:{1} ValidTill:{2} ", q["username"], token, Now + 3600);
						case "logout":
							tokens.Remove(q["token"] ?? "");
							return "Success";
						case "regdata":
							string[] data;
							return registrations.TryGetValue(q["regid"] ?? "", out data) ? Fields("Success", data[0], data[1]) : Failure + "unknown registration";
						case "reset_pass":
						case "change_pass":
							return "Success";
					}
					break;
				case "Api/registerService.aspx":
					if (intent == "register_NoBrowser")
					{
						registrations[q["regid"] ?? ""] = new[] { q["DN"], q["mail"] };
						return "Success";
					}
					break;
				case "Api/ladderInfo.aspx":
					return Join(publicData.Values.OrderByDescending(d => int.Parse(d[1])).Select(d => Fields(d)));
			}

			string user;
			if (!tokens.TryGetValue(q["token"] ?? "", out user))
				return Failure + "not logged in";
			string friend = q["friend_name"];
			switch (path + "?" + intent)
			{
				case "Api/messages.aspx?messageInsert":
					messages.Add(new Message { id = nextId++, time = Now, sender = user, receiver = q["receiver"], text = q["text"], param = q["param"], icon = q["icon"] });
					return "Success";
				case "Api/messages.aspx?messageList":
					long since = ParseLong(q["refresh"]);
					return Join(messages.Where(m => m.receiver == user && m.time > since).Select(m => Fields(m.id, m.sender, m.text, m.param, m.icon, m.time)));
				case "Api/messages.aspx?messageRemove":
					return messages.RemoveAll(m => m.receiver == user && m.id == ParseLong(q["mess_id"])) > 0 ? "Success" : Failure + "no such message";
				case "Api/feedbacks.aspx?newFeedback":
					feedbacks.Add(new Feedback { id = nextId++, author = user, text = q["testo"], lang = q["lang"], version = q["version"] });
					return "Success";
				case "Api/feedbacks.aspx?Feedback_like":
					var liked = feedbacks.FirstOrDefault(f => f.id == ParseLong(q["feed_id"]));
					if (liked == null)
						return Failure + "no such feedback";
					liked.likes++;
					return "Success";
				case "Api/feedbacks.aspx?feedbackList":
					var list = feedbacks.Where(f => f.lang == q["lang"]);
					list = q["sorting"] == "1" ? list.OrderByDescending(f => f.likes) : list.OrderByDescending(f => f.id);
					return Join(list.Skip(10 * (int)ParseLong(q["page"])).Take(10).Select(f => Fields(f.id, f.author, f.text, f.version, f.likes)));
				case "Api/changelog_utilities.aspx?changelogList":
					return "";
				case "Api/friends.aspx?add_friend":
					if (friend == user || locks.Contains((friend, user)) || friends.Contains((user, friend)))
						return Failure + "request not allowed";
					requests.Add((user, friend));
					return "Success";
				case "Api/friends.aspx?AcceptReq":
					if (!requests.Remove((friend, user)))
						return Failure + "no such request";
					friends.Add((user, friend));
					friends.Add((friend, user));
					return "Success";
				case "Api/friends.aspx?DeclineReq":
					return requests.Remove((friend, user)) ? "Success" : Failure + "no such request";
				case "Api/friends.aspx?DeleteRequest":
					return requests.Remove((user, friend)) ? "Success" : Failure + "no such request";
				case "Api/friends.aspx?DeleteAndLockRequest":
					requests.Remove((friend, user));
					locks.Add((user, friend));
					return "Success";
				case "Api/friends.aspx?UnlockUser":
					return locks.Remove((user, friend)) ? "Success" : Failure + "user not locked";
				case "Api/friends.aspx?remove_friend":
					friends.Remove((friend, user));
					return friends.Remove((user, friend)) ? "Success" : Failure + "not a friend";
				case "Api/friends.aspx?friends":
					return Join(friends.Where(f => f.Item1 == user).Select(f => f.Item2));
				case "Api/friends.aspx?friendsSentRequest":
					return Join(requests.Where(r => r.from == user).Select(r => r.to));
				case "Api/friends.aspx?friendsRecRequests":
					return Join(requests.Where(r => r.to == user).Select(r => r.from));
				case "Api/friends.aspx?total_list":
					return Join(friends.Where(f => f.Item1 == user).Select(f => Fields(f.Item2, "friend"))
						.Concat(requests.Where(r => r.from == user).Select(r => Fields(r.to, "sent")))
						.Concat(requests.Where(r => r.to == user).Select(r => Fields(r.from, "received"))));
				case "Api/friends.aspx?social_data":
					string dn = q["DN"];
					string[] shown;
					publicData.TryGetValue(dn ?? "", out shown);
					return Fields(dn, friends.Count(f => f.Item1 == dn), friends.Contains((user, dn)), shown == null ? "" : shown[1], shown == null ? "" : shown[2]);
				case "Api/battle.aspx?UpdatePublicData":
					publicData[user] = new[] { q["displayName"], q["partyLv"], q["classPreview"] };
					return "Success";
				case "Api/battle.aspx?public_table":
					var found = publicData.Values.FirstOrDefault(d => d[0] == q["DN_id"]);
					return found == null ? Failure + "no public data" : Fields(found);
				case "Api/battle.aspx?deleteOpponentsSelection":
				case "Api/battle.aspx?deleteProblematicBattle":
					return "Success";
				case "Api/saves.aspx?save":
					saveTimes[(user, q["slot"])] = Now;
					return "Success";
				case "Api/saves.aspx?timeutc":
					long time;
					return saveTimes.TryGetValue((user, q["slot"]), out time) ? time.ToString() : "0";
				case "Api/chat.aspx?insert_message":
					if (!rooms.ContainsKey(q["room"] ?? ""))
						rooms[q["room"] ?? ""] = new List<Chat>();
					rooms[q["room"] ?? ""].Add(new Chat { time = Now, sender = user, body = q["body"] });
					return "Success";
				case "Api/chat.aspx?get_messages":
					List<Chat> room;
					long from = ParseLong(q["timestamp"]);
					return rooms.TryGetValue(q["room"] ?? "", out room) ? Join(room.Where(c => c.time > from).Select(c => Fields(c.time, c.sender, c.body))) : "";
				case "Api/doomstoneShop.aspx?purchase":
					int balance, cost = (int)ParseLong(q["cost"]);
					Balances.TryGetValue(user, out balance);
					if (cost < 0 || balance < cost)
						return Failure + "balance too low";
					Balances[user] = balance - cost;
					if (!purchases.ContainsKey(user))
						purchases[user] = new List<string>();
					purchases[user].Add(q["item"]);
					return "Success";
				case "Api/doomstoneShop.aspx?purchaselist":
					return purchases.ContainsKey(user) ? Join(purchases[user]) : "";
			}
			return Failure + "unknown request " + path + " " + intent;
		}

		byte[] BlobRequest(HttpListenerRequest request, string path, string token, HttpListenerResponse response)
		{
			Blob blob;
			if (!tokens.ContainsKey(token ?? ""))
				response.StatusCode = 403;
			else if (request.HttpMethod == "PUT")
			{
				using (var data = new MemoryStream())
				{
					request.InputStream.CopyTo(data);
					blobs[path] = new Blob { data = data.ToArray(), modified = DateTimeOffset.UtcNow };
				}
				response.StatusCode = 201;
			}
			else if (!blobs.TryGetValue(path, out blob))
				response.StatusCode = 404;
			else if (request.HttpMethod == "DELETE")
				blobs.Remove(path);
			else
			{
				response.Headers[HttpResponseHeader.LastModified] = blob.modified.ToString("r");
				if (request.HttpMethod == "GET")
					return blob.data;
				response.ContentLength64 = blob.data.Length;
			}
			return new byte[0];
		}

		static long ParseLong(string text)
		{
			long value;
			long.TryParse(text, out value);
			return value;
		}
	}
}
