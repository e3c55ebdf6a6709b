/*
 * Integration tests run the WebServices and SmartRequest client against an in-process game server
 * on a free loopback port. xUnit builds one ServerFixture for the class, which starts the server,
 * points WebServices at it and updates the system clock. The client reports through callbacks, so
 * the Call overloads turn each callback into a blocking wait with a time limit, and WaitUntil
 * polls for the effects of calls that take no callback. The server keeps its state between tests,
 * so most tests log in under their own user name and their lists don't mix.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using JalraDex;
using Xunit;

namespace Tests
{
	/// <summary>The game-server stand-in on a free loopback port, with WebServices pointed at it.</summary>
	public class ServerFixture : IDisposable
	{
		/// <summary>
		/// Shared by every test in the class: tests read its Port to build addresses and write its
		/// Balances directly.
		/// </summary>
		public readonly GameServer.Server Server;

		public ServerFixture()
		{
			Server = new GameServer.Server(FreePort());
			Server.Start();
			WebServices.init("127.0.0.1:" + Server.Port);
			Time.systemClock.Update();
		}

		/// <summary>
		/// Binding to port 0 lets the OS pick an unused port, and stopping the probe at once frees
		/// it for the caller. Tests also use it to get an address where nothing listens, for
		/// failure cases.
		/// </summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// xUnit calls this once, after the last test of the class.
		/// </summary>
		public void Dispose() { Server.Stop(); }
	}

	public class WebServicesTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture fixture;
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own temporary folder.
		/// </summary>
		readonly FileManager_StorageFolder files = new FileManager_StorageFolder(TempDir.Make());

		public WebServicesTests(ServerFixture fixture)
		{
			this.fixture = fixture;
			// Runs again before each test because one test points WebServices at a closed port and
			// then at an https address. Without this, tests that run after it would fail.
			WebServices.init("127.0.0.1:" + fixture.Server.Port);
		}

		/// <summary>Starts the request and waits for its callback.</summary>
		static string Call(Action<Action<string>> request)
		{
			// TrySetResult keeps the first answer and ignores any later one instead of throwing.
			// Wait returns false after 15 s, so a missing callback fails the test with "no answer"
			// instead of hanging it.
			var answer = new TaskCompletionSource<string>();
			request(s => answer.TrySetResult(s));
			Assert.True(answer.Task.Wait(15000), "no answer");
			return answer.Task.Result;
		}

		/// <summary>
		/// Same wait for calls that answer with a status and a byte array.
		/// </summary>
		static (string, byte[]) Call(Action<Action<string, byte[]>> request)
		{
			var answer = new TaskCompletionSource<(string, byte[])>();
			request((s, b) => answer.TrySetResult((s, b)));
			Assert.True(answer.Task.Wait(15000), "no answer");
			return answer.Task.Result;
		}

		/// <summary>After a call that takes no callback: checks again every 50 ms, for a few seconds, until its effect shows.</summary>
		static void WaitUntil(Func<bool> effect)
		{
			// Gives up after 100 tries of 50 ms, about 5 s, without failing, so callers assert the
			// effect afterwards.
			for (int i = 0; i < 100 && !effect(); i++)
				Thread.Sleep(50);
		}

		static void LoginAs(string user)
		{
			// Clearing first sends the login to the server instead of reusing the previous user's
			// token. A login while a token is held answers plain Success and keeps that token.
			WebServices.clear();
			Assert.StartsWith("Success", Call(done => WebServices.Login(user, "secret", done)));
		}

		[Fact]
		public void RequestsOfEveryKindAnswerOnceWithTheirTimings()
		{
			// Other tests also add samples, so only growth of at least three is checked against
			// this snapshot.
			int measured = SmartRequest.Response_Sec.sample_count;
			int calls = 0;
			// Counts how often the callback runs, so the test can check it fires only once.
			Assert.Equal("Success", Call(done => SmartRequest.GET("pingme.html", new GetParams(), s => { Interlocked.Increment(ref calls); done(s); })));
			Assert.StartsWith("Success Dname:ann", Call(done => SmartRequest.POST("Api/login.aspx", new GetParams { { "intent", "login2" } }, new PostParams { { "username", "ann" }, { "password", "pw" } }, done)));
			Assert.Equal("Success", Call(done => SmartRequest.PUT("Api/login.aspx", new GetParams { { "intent", "change_pass" } }, new PostParams { { "password", "new" } }, done)));
			// Leaves time for a second callback to show up before the count is checked.
			Thread.Sleep(200);
			Assert.Equal(1, calls);
			Assert.True(SmartRequest.Response_Sec.sample_count >= measured + 3);
			// The server runs on the same machine, so LastDate must be within a minute of now and
			// the mean clock error under 5 s.
			Assert.True(Math.Abs((SmartRequest.LastDate - DateTimeOffset.Now).TotalMinutes) < 1);
			Assert.True(Math.Abs(SmartRequest.ClockError_Sec.mean) < 5);

			string url = "http://127.0.0.1:" + fixture.Server.Port + "/pingme.html";
			// FILE_GET takes a full URL, unlike GET's relative path, and writes the response body
			// to the given path under files.
			Assert.Equal("Success", Call(done => SmartRequest.FILE_GET(files, url, new GetParams(), done, "down/ping.txt")));
			Assert.Equal("Success", Encoding.ASCII.GetString(files.getBytes("down/ping.txt")));
			// a request whose timeout was never set waits for its answer
			var request = (HttpWebRequest)WebRequest.Create(url);
			// wait must return once the response has arrived, and EndGetResponse then gives the
			// response so it can be disposed.
			var info = new RequestInfo(request, 0);
			info.BeginGetResponse(null, null);
			info.wait();
			request.EndGetResponse(info.asyncResult).Dispose();

			// a closed port: the failure reaches the callback as text
			string closed = "http://127.0.0.1:" + ServerFixture.FreePort() + "/pingme.html";
			Assert.Contains("Exception", Call(done => SmartRequest.GET(closed, new GetParams(), done)));
			// FILE_GET reports the failure with the "Exception : " prefix, while GET's text only
			// has to contain "Exception".
			Assert.StartsWith("Exception : ", Call(done => SmartRequest.FILE_GET(files, closed, new GetParams(), done, "x.txt")));
		}

		[Fact]
		public void FilePostSendsTheFileAsMultipartForm()
		{
			// A bare HttpListener instead of the game server, so the test can read the raw request
			// FILE_POST sends.
			var listener = new HttpListener();
			int port = ServerFixture.FreePort();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Handles exactly one request. It echoes the query string back and returns the content
			// type and the body for the checks below.
			var received = Task.Run(() =>
			{
				var context = listener.GetContext();
				string type = context.Request.ContentType, body = new StreamReader(context.Request.InputStream).ReadToEnd();
				var answer = Encoding.ASCII.GetBytes("Uploaded " + context.Request.Url.Query);
				context.Response.OutputStream.Write(answer);
				context.Response.Close();
				return type + "\n" + body;
			});
			files.writeTextToFile("pics/face.jpg", "JPEGDATA");
			Assert.Equal("Uploaded ?token=t1", Call(done => SmartRequest.FILE_POST(files, "http://127.0.0.1:" + port + "/upload", new GetParams { { "token", "t1" } }, "pics/face.jpg", done)));
			// Blocks until the listener task has handled the upload.
			string request = received.Result;
			Assert.StartsWith("multipart/form-data; boundary=", request);
			Assert.Contains("name=file; filename=face.jpg", request);
			Assert.Contains("Content-Type: image/jpeg", request);
			Assert.Contains("JPEGDATA", request);
			listener.Close();
			// The listener is closed, so this upload, sent without query parameters, fails and
			// reaches the callback as an exception text.
			Assert.StartsWith("Exception : ", Call(done => SmartRequest.FILE_POST(files, "http://127.0.0.1:" + port + "/upload", null, "pics/face.jpg", done)));
		}

		[Fact]
		public void AccountLogsInOutRegistersAndPings()
		{
			// A successful ping must also set is_online_cached.
			Assert.Equal("Success", Call(done => WebServices.PingAsync(3000, done)));
			Assert.True(WebServices.is_online_cached);
			Assert.Equal("Success", Call(done => WebServices.register_NoBrowser("Ann", "ann@example.org", "reg1", done)));
			Assert.Equal("Success|Ann|ann@example.org", Call(done => WebServices.GetRegistrationData("reg1", done)));

			WebServices.clear();
			// An empty password fails and leaves the token empty.
			Assert.StartsWith("Failure", Call(done => WebServices.Login("ann", "", done)));
			Assert.Equal("", WebServices.token);
			LoginAs("ann");
			// A real login gives a 32-character token that expires at least 59 minutes later.
			Assert.Equal(32, WebServices.token.Length);
			Assert.True(WebServices.token_expiration_time_utc > DateTimeOffset.UtcNow.AddMinutes(59));
			string token = WebServices.token;
			Assert.Equal("Success", Call(done => WebServices.Login("ann", "secret", done)));
			Assert.Equal(token, WebServices.token);
			// Only an answer is needed from these two calls; their text is not checked.
			Call(done => WebServices.ChangePassword("new", done));
			Call(done => WebServices.ResetPassword("ann", done));
			Assert.Equal("Success", Call(done => WebServices.Logout(done)));
			// After logout, calls that need a login answer with this failure.
			Assert.StartsWith("Failure: not logged in", Call(done => WebServices.ListFriends(done)));
			Assert.StartsWith("Success Dname:ann", Call(done => WebServices.Login("ann", "secret", done)));

			// With no server on this port, the ping fails, clears is_online_cached and records
			// last_connection_error.
			WebServices.init("127.0.0.1:" + ServerFixture.FreePort());
			Assert.NotEqual("Success", Call(done => WebServices.PingAsync(3000, done)));
			Assert.False(WebServices.is_online_cached);
			Assert.NotNull(WebServices.last_connection_error);
			// a secure address keeps its scheme, which the plain-HTTP stand-in cannot answer
			WebServices.init("https://127.0.0.1:" + fixture.Server.Port);
			Assert.DoesNotContain("Success", Call(done => WebServices.Login("ann", "secret", done)));
		}

		[Fact]
		public void MailIsSentListedAndRemoved()
		{
			LoginAs("bea");
			// The &, +, %, # and commas in the text check that these characters come back
			// unchanged.
			Assert.Equal("Success", Call(done => WebServices.SendMail("bea", "Meet me & Carol at 8, bob+rpg@example.org", "50% off #sale", 3, done)));
			// The fields of a mail are its id, then sender, subject, body and the number passed
			// in.
			var mail = WebConstants.level_1_split(Call(done => WebServices.TotalMessageListRequest(done, "0")));
			Assert.Equal(new[] { "bea", "Meet me & Carol at 8, bob+rpg@example.org", "50% off #sale", "3" }, mail.Skip(1).Take(4));
			// RemoveMail takes no callback, so the test polls until the list comes back empty.
			WebServices.RemoveMail(long.Parse(mail[0]));
			WaitUntil(() => Call(done => WebServices.TotalMessageListRequest(done, "0")) == "");
			Assert.Equal("", Call(done => WebServices.TotalMessageListRequest(done, "0")));
		}

		[Fact]
		public void FeedbackIsLikedAndListed()
		{
			LoginAs("cid");
			Assert.Equal("Success", Call(done => WebServices.SendNewFeedback("more maps", 7, "en", done)));
			Assert.Equal("Success", Call(done => WebServices.SendNewFeedback("faster", 7, "en", done)));
			// The record at index 1 holds the first feedback sent. Its fields are the id, the
			// author, the text, the 7 passed in and a like count of 0.
			var first = WebConstants.level_2_split(Call(done => WebServices.TotalFeedbackListRequest(0, 0, "en", done)));
			string id = WebConstants.level_1_split(first[1])[0];
			Assert.Equal(new[] { id, "cid", "more maps", "7", "0" }, WebConstants.level_1_split(first[1]));
			Assert.Equal("Success", Call(done => WebServices.Feedback_like(int.Parse(id), 7, done)));
			// Liking an id that doesn't exist fails.
			Assert.StartsWith("Failure", Call(done => WebServices.Feedback_like(-1, 7, done)));
			Call(done => WebServices.TotalChangelogListRequest(0, "en", done));
		}

		[Fact]
		public void FriendRequestsAreAcceptedDeclinedLockedAndListed()
		{
			LoginAs("dan");
			Assert.Equal("Success", Call(done => WebServices.AddFriend("eve", done)));
			Assert.Equal("Success", Call(done => WebServices.AddFriend("fay", done)));
			// Sorting makes the check independent of the order the server lists the requests in.
			Assert.Equal("eve||fay", string.Join("||", WebConstants.level_2_split(Call(done => WebServices.SentFriendsRequests(done))).OrderBy(s => s)));
			// With the request to the second user withdrawn, the first user receives only one
			// request.
			Assert.Equal("Success", Call(done => WebServices.DeleteRequest("fay", done)));
			LoginAs("eve");
			Assert.Equal("dan", Call(done => WebServices.ReceivedFriendsRequests(done)));
			Assert.Equal("Success", Call(done => WebServices.AcceptReq("dan", done)));
			Assert.Equal("dan", Call(done => WebServices.ListFriends(done)));
			Assert.Equal("dan|friend", Call(done => WebServices.TotalListRequest(done)));
			Call(done => WebServices.GetSocialDetailed("dan", done));
			Assert.Equal("Success", Call(done => WebServices.RemoveFriend("dan", done)));
			Assert.Equal("", Call(done => WebServices.ListFriends(done)));

			// Second scenario: a declined request plus a lock blocks new requests from the same
			// sender until the lock is lifted.
			LoginAs("fay");
			Assert.Equal("Success", Call(done => WebServices.AddFriend("gus", done)));
			LoginAs("gus");
			Assert.Equal("Success", Call(done => WebServices.DeclineReq("fay", done)));
			Assert.Equal("Success", Call(done => WebServices.Friends_RefuseLockInRequest("fay", done)));
			LoginAs("fay");
			Assert.StartsWith("Failure", Call(done => WebServices.AddFriend("gus", done)));
			LoginAs("gus");
			Assert.Equal("Success", Call(done => WebServices.Friends_UnlockUser("fay", done)));
			LoginAs("fay");
			Assert.Equal("Success", Call(done => WebServices.AddFriend("gus", done)));
		}

		[Fact]
		public void PublicBattleDataIsStoredAndRanked()
		{
			LoginAs("hal");
			Assert.Equal("Success", Call(done => WebServices.SendPublicGameData("Hal", 12, 3, done)));
			LoginAs("ida");
			Assert.Equal("Success", Call(done => WebServices.SendPublicGameData("Ida", 30, 1, done)));
			// Data is looked up by the display name it was stored under. An unknown name fails.
			Assert.Equal("Hal|12|3", Call(done => WebServices.GetPublicTable("Hal", done)));
			Assert.StartsWith("Failure", Call(done => WebServices.GetPublicTable("Nobody", done)));
			// These two answers are not checked; the calls only have to answer.
			Call(done => WebServices.deleteProblematicBattle("hash1", done));
			Call(done => WebServices.getLadderInfo(done));
		}

		[Fact]
		public void CloudSaveGoesUpAndComesBackByteForByte()
		{
			LoginAs("jon");
			WebServices.setup_blob("jon", "Jon", 1);
			// A 3000-byte pattern that wraps at 256 (i = 37 gives 259, stored as 3), so a
			// truncated or shifted transfer fails the byte-for-byte check.
			var save = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
			using (var s = files.CreateFile("slot1.zip"))
				s.Write(save);
			Assert.Equal("Success", Call(done => WebServices.SendSave(files, "slot1.zip", done)));
			// GetLastSave writes the downloaded save to cloud.zip under files.
			Assert.Equal("Success", Call(done => WebServices.GetLastSave(files, done)));
			Assert.Equal(save, files.getBytes("cloud.zip"));

			// Before any save time is recorded, the server answers "0".
			Assert.Equal("0", Call(done => WebServices.GetLastSaveTimeServer("1", done)));
			Assert.Equal("Success", Call(done => WebServices.RecordSaveTime("1", "md5", done)));
			long time = long.Parse(Call(done => WebServices.GetLastSaveTimeServer("1", done)));
			// The recorded time is a Unix timestamp within 60 s of now.
			Assert.True(Math.Abs(WebServices.DateTimeToUnixTimestamp(DateTime.UtcNow) - time) < 60);

			// DeleteSaveBlob takes no callback, so the test polls until downloading the save
			// fails.
			WebServices.DeleteSaveBlob("jon", 1);
			WaitUntil(() => Call(done => WebServices.GetLastSave(files, done)).StartsWith("Exception : "));
			Assert.StartsWith("Exception : ", Call(done => WebServices.GetLastSave(files, done)));
			WebServices.clear();
			// With the client cleared and the blob token empty, the server refuses the upload with
			// a 403.
			Azure.RESTHelper.token = "";
			Assert.Contains("403", Call(done => WebServices.SendSave(files, "slot1.zip", done)));
		}

		[Fact]
		public void PublicBlobsAndAnalyticsAreSentAndFetched()
		{
			LoginAs("kim");
			WebServices.setup_blob("kim", "Kim", 0);
			files.writeTextToFile("public.bin", "party");
			Assert.Equal("Success", Call(done => WebServices.SendPublicBlob(files, "public.bin", done)));
			// This overload returns the content in memory. The files overload below writes it to
			// PublicData/<name>_public.bin.
			var (state, bytes) = Call(done => WebServices.GetLastPublicBlob(done, "Kim"));
			Assert.Equal("Success", state);
			Assert.Equal("party", Encoding.ASCII.GetString(bytes));
			Assert.Equal("Success", Call(done => WebServices.GetLastPublicBlob(files, done, "Kim")));
			string local = "PublicData/Kim_public.bin";
			Assert.Equal("party", Encoding.ASCII.GetString(files.getBytes(local)));

			// a local copy newer than the blob is kept
			files.writeTextToFile(local, "local");
			Assert.Equal("Success", Call(done => WebServices.GetLastPublicBlob(files, done, "Kim")));
			Assert.Equal("local", Encoding.ASCII.GetString(files.getBytes(local)));

			files.writeTextToFile("stats.csv", "a,b");
			Assert.Equal("Success", Call(done => WebServices.SendBlobCSV(files, "stats.csv", done)));
			var dict = new LocalDictionary { { "kills", new[] { "3" } } };
			// The test expects SendAnalitics to write game_ plus the id padded to ten digits,
			// upload it and then delete the local file. Polling on the file's absence waits for
			// that.
			WebServices.SendAnalitics(files, dict, 42);
			WaitUntil(() => !files.FileExists("game_0000000042.bin"));
			Assert.False(files.FileExists("game_0000000042.bin"));
			var (found, game) = Call(done => WebServices.GetGameBlob(done, "game_0000000042.bin"));
			Assert.Equal("Success", found);
			// The expected value goes through BinaryClone, so both sides of the comparison come
			// from the binary form.
			Assert.Equal(dict.BinaryClone()["kills"], BinaryRead(game)["kills"]);
		}

		/// <summary>
		/// Rebuilds a dictionary from the binary form the analytics upload stored.
		/// </summary>
		static LocalDictionary BinaryRead(byte[] bytes)
		{
			var dict = new LocalDictionary();
			dict.binary_read(new BinaryReader(new MemoryStream(bytes)));
			return dict;
		}

		[Fact]
		public void ChatMessagesAreCutAndReceivedSinceATime()
		{
			LoginAs("lea");
			// One second earlier, so a message stamped in the same second is still included.
			long before = WebServices.DateTimeToUnixTimestamp(DateTime.UtcNow) - 1;
			WebServices.SendChatMessage("lobby", new string('x', 300));
			WaitUntil(() => Call(done => WebServices.ReceiveChatMessages("lobby", before, done)) != "");
			var message = WebConstants.level_1_split(Call(done => WebServices.ReceiveChatMessages("lobby", before, done)));
			Assert.Equal("lea", message[1]);
			// The 300-character message comes back cut to 255 characters.
			Assert.Equal(255, message[2].Length);
			// Asking from an hour later returns nothing.
			Assert.Equal("", Call(done => WebServices.ReceiveChatMessages("lobby", before + 3600, done)));
		}

		[Fact]
		public void ShopPurchasesNeedABalance()
		{
			LoginAs("max");
			Assert.StartsWith("Failure: balance too low", Call(done => WebServices.doomstone_purchase(5, "sword", done)));
			// A balance of 8 covers one purchase at 5 but not a second one.
			fixture.Server.Balances["max"] = 8;
			Assert.Equal("Success", Call(done => WebServices.doomstone_purchase(5, "sword", done)));
			Assert.StartsWith("Failure", Call(done => WebServices.doomstone_purchase(5, "shield", done)));
			// Only the purchase that succeeded is listed.
			Assert.Equal("sword", Call(done => WebServices.doomstone_purchaselist(done)));
		}

		[Fact]
		public void HelpersConvertTimesAndJoinLevels()
		{
			Assert.Equal(new DateTime(2001, 9, 9, 1, 46, 40), WebServices.UnixTimestampToDateTime(1000000000));
			// Zero maps to the default DateTime, not the epoch, and a negative timestamp gives
			// null.
			Assert.Equal(new DateTime(), WebServices.UnixTimestampToDateTime(0));
			Assert.Null(WebServices.UnixTimestampToDateTimeOf(-5));
			Assert.Equal(1000000000, WebServices.DateTimeToUnixTimestamp(new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc)));
			// the round trip outside UTC
			string zone = Environment.GetEnvironmentVariable("TZ");
			// ClearCachedData makes TimeZoneInfo.Local read TZ again. The assertion inside the try
			// confirms that the one-hour zone really took effect before the round trip is checked.
			Environment.SetEnvironmentVariable("TZ", "Europe/Rome");
			TimeZoneInfo.ClearCachedData();
			try
			{
				Assert.Equal(TimeSpan.FromHours(1), TimeZoneInfo.Local.BaseUtcOffset);
				Assert.Equal(1700000000, WebServices.DateTimeToUnixTimestamp(WebServices.UnixTimestampToDateTime(1700000000)));
			}
			finally
			{
				// Restored in finally so later tests see the original zone even when an assertion
				// fails.
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
			string joined = WebConstants.level_2_join(WebConstants.level_1_join("a", "b"), WebConstants.level_1_join(1, 2));
			// level_1 joins with "|" and level_2 with "||".
			Assert.Equal("a|b||1|2", joined);
			Assert.Equal(new[] { "a|b", "1|2" }, WebConstants.level_2_split(joined));
			// A level-3 round trip keeps a "||" inside an element intact.
			Assert.Equal(new[] { "x", "y||z" }, WebConstants.level_3_split(WebConstants.level_3_join(new[] { "x", "y||z" }.AsEnumerable())));
		}
	}
}
