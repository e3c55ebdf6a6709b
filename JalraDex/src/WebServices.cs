/*
 * Acts as a static client for a game backend, sending every request through SmartRequest or
 * AzureApi and reporting results to string callbacks. init must run first: it sets the base URL
 * used by SmartRequest and Azure.RESTHelper, and it drops any stored token. Login parses a token
 * and an expiry from a successful reply into shared static state, and setup also copies the token
 * to Azure.RESTHelper. Most other calls attach that token as a "token" query parameter. Save and
 * public-data transfers go either to Azure blob containers or to SmartRequest file endpoints,
 * depending on storageMode, and they use the blob names that setup_blob fills in.
 */
using System;
using Azure;
using Common;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;

namespace JalraDex
{
    public static class WebServices
    {
        /// <summary>
        /// Chooses how the file-transfer methods move data: SqlBlobs uses SmartRequest
        /// FILE_GET/FILE_POST against the "save_App" or "blobs_App" targets, and AzureBlobStorage
        /// uses AzureApi against named containers.
        /// </summary>
        private enum FileStorageMode
        {
            SqlBlobs = 0,
            AzureBlobStorage = 1,
        }

        /// <summary>
        /// Expiry of the current token as a UTC instant. A null value means no known expiry, and
        /// token_valid treats that as not logged in.
        /// </summary>
        public static DateTimeOffset? token_expiration_time_utc = null;
        /// <summary>
        /// Read by each file-transfer method to pick its branch.
        /// </summary>
        static FileStorageMode storageMode = FileStorageMode.AzureBlobStorage;
        /// <summary>
        /// Holds an empty string when logged out. Calls made before Login therefore send an empty
        /// "token" parameter.
        /// </summary>
        public static string token = "";
        /// <summary>
        /// Arguments are the username and then the slot id, so "bob" and 2 give "save_bob_2".
        /// </summary>
        public static string saveDataBlob_format = "save_{0}_{1}";
        /// <summary>
        /// Takes a display name or a username, so "bob" gives "public_bob".
        /// </summary>
        public static string remote_publicDataBlob_format = "public_{0}";
        /// <summary>
        /// A path relative to the FileManager, so "bob" gives "PublicData/bob_public.bin".
        /// </summary>
        public static string local_publicDataBlob_format = "PublicData/{0}_public.bin";
        private static string saveContainerName = "add-saves";
        private static string publicContainerName = "add-public";

        /// <summary>
        /// True only when all four hold: the token is non-empty, it differs from the marker string
        /// compared here, an expiry is set, and that expiry is later than Common.Time.systemClock's
        /// current time. Login skips the network round trip while this holds.
        /// </summary>
        private static bool token_valid
        {
            get
            {
                return !string.IsNullOrEmpty(token) && token != "Utente non loggato" && token_expiration_time_utc.HasValue && token_expiration_time_utc.Value > Common.Time.systemClock.Now.UtcDateTime;
            }
        }

        /// <summary>
        /// Set only by init. PingAsync uses a null value here to detect that init has not run.
        /// </summary>
        static Uri url = null;
        public static bool initialized = false;


        public static void init(string apiurl)
        {
            var scheme = apiurl.StartsWith(@"https://") ? "https" : "http";
            apiurl = apiurl.Replace(@"https://", "").Replace(@"http://", "").Replace(@"www.", "");
            var urlstr = string.Format("{0}://{1}", scheme, apiurl);
            // Uri throws UriFormatException on malformed text. In that case neither RESTHelper nor
            // SmartRequest is configured, and initialized stays false.
            url = new Uri(urlstr);
            Azure.RESTHelper.apiUrl = urlstr;
            SmartRequest.Initialize(urlstr);

            initialized = true;
            // Makes token_valid false after init, so the next Login always contacts the server.
            clear();
        }

        /// <summary>
        /// Resets only the local token and expiry. Azure.RESTHelper.token and the blob names keep
        /// their values until setup or setup_blob run again.
        /// </summary>
        public static void clear()
        {
            token = "";
            token_expiration_time_utc = null;
        }

        /// <summary>
        /// A timestamp of 0 or less gives a null expiry. The token is then stored but token_valid
        /// stays false, so Login will request a new token each time.
        /// </summary>
        public static void setup(string received_token, int token_validity_utc_timestamp)
        {
            token = received_token;
            token_expiration_time_utc = UnixTimestampToDateTimeOf(token_validity_utc_timestamp);
            Azure.RESTHelper.token = received_token;
        }
        /// <summary>
        /// Both names stay null until setup_blob runs. GetLastSave and SendSave read
        /// saveDataBlobName, and SendPublicBlob reads publicDataBlobName.
        /// </summary>
        public static string saveDataBlobName;
        public static string publicDataBlobName;
        /// <summary>
        /// The save name comes from the username and slot. The public name prefers the display name
        /// and falls back to the username when displayname is null or empty, so ("bob", "", 1)
        /// gives "save_bob_1" and "public_bob".
        /// </summary>
        public static void setup_blob(string username, string displayname,int slot_id)
        {
            saveDataBlobName = string.Format(saveDataBlob_format, username, slot_id);
            if (string.IsNullOrEmpty(displayname))
                publicDataBlobName = string.Format(remote_publicDataBlob_format, username);
            else
                publicDataBlobName = string.Format(remote_publicDataBlob_format, displayname);
        }

        /// <summary>
        /// Builds a new value on each read: midnight at the Unix epoch with a zero offset.
        /// </summary>
        private static DateTimeOffset epoch
        {
            get
            {
                return new DateTimeOffset(1970, 1, 1, 0, 0, 0, System.TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Positive seconds are added to the epoch, so 3600 gives one hour after the epoch at
        /// offset zero. Zero or negative input returns null.
        /// </summary>
        public static DateTimeOffset? UnixTimestampToDateTimeOf(long utc_timestamp)
        {
            if (utc_timestamp > 0)
                return epoch.AddSeconds(utc_timestamp);
            else
                return null;
        }

        /// <summary>
        /// Same conversion, but it returns a DateTime of kind Utc. Zero or negative input returns
        /// default(DateTime) rather than null.
        /// </summary>
        public static DateTime UnixTimestampToDateTime(long utc_timestamp)
        {
            if (utc_timestamp > 0)
            {
                return epoch.AddSeconds(utc_timestamp).UtcDateTime;
            }
            else
                return new DateTime();
        }

        /// <summary>
        /// The cast to DateTimeOffset uses offset zero for a Utc-kind value and the local offset
        /// for Local or Unspecified values. The long cast truncates fractional seconds toward zero.
        /// Values from UnixTimestampToDateTime round-trip for positive whole seconds.
        /// </summary>
        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (long)((DateTimeOffset)dateTime - epoch).TotalSeconds;
        }

        /// <summary>
        /// Written only by PingAsync when a ping does not return "Success". A later successful ping
        /// leaves the old text in place.
        /// </summary>
        public static string last_connection_error
        {
            get; private set;
        }

        /// <summary>
        /// Result of the most recent completed PingAsync. It stays false until a ping succeeds.
        /// </summary>
        public static bool is_online_cached = false;

        /// <summary>
        /// Before init, this marks the client offline and calls back "fail" synchronously without a
        /// request. Otherwise it asks SmartRequest to ping "pingme.html" with the given timeout and
        /// counts only the exact reply "Success" as online. The callback may be null in both paths.
        /// </summary>
        public static void PingAsync(int timeout, Action<string> callback)
        {
            if (url == null)
            {
                is_online_cached = false;
                if (callback != null)
                    callback("fail");
            }
            else
            {
                SmartRequest.PING(timeout, "pingme.html", (r) =>
                    {
                        is_online_cached = r == "Success";
                        if (!is_online_cached)
                            last_connection_error = r;
                        if (callback != null)
                            callback(r);
                    });
            }
        }
        /// <summary>
        /// Sends no token, so it works before login. A null regid throws from ToString before any
        /// request is made.
        /// </summary>
        public static void GetRegistrationData(string regid, Action<string> onCompleted)
        {
            var targetURL = "Api/login.aspx";
            GetParams gs = new GetParams();
            gs.Add(@"intent", "regdata");
            gs.Add(@"regid", regid.ToString());
            // The trailing -1 and false are passed the same way by every SmartRequest.GET call in
            // this class.
            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }





        /// <summary>
        /// Sends the name as the DN parameter along with the mail and regid, all in the query
        /// string. A null argument throws from ToString before the request.
        /// </summary>
        public static void register_NoBrowser(string name, string mail, string regid, Action<string> onCompleted)
        {
            var targetURL = "Api/registerService.aspx";
            GetParams gs = new GetParams();
            gs.Add(@"intent", "register_NoBrowser");
            gs.Add(@"regid", regid.ToString());
            gs.Add(@"DN", name.ToString());
            gs.Add(@"mail", mail.ToString());
            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }





        /// <summary>
        /// While token_valid holds, this reports "Success" synchronously and sends nothing.
        /// Otherwise it posts the credentials in the form body, with the intent in the query
        /// string.
        /// </summary>
        public static void Login(string name, string password, Action<string> onCompleted)
        {
            if (!token_valid)
            {
                var targetURL = "Api/login.aspx";

                GetParams gs = new GetParams();
                gs.Add(@"intent", "login2");
                PostParams ps = new PostParams();
                ps.Add(@"username", name);
                ps.Add(@"password", password);
                SmartRequest.POST(targetURL, gs, ps, (s) =>
                {
                    // The token is stored before onCompleted runs, so a callback that sees a
                    // "Success" reply can immediately make token-bearing calls. The raw server
                    // reply is passed on in every case.
                    if (s.StartsWith("Success"))
                    {
                        register_token_and_continue(name, s);
                    }
                    onCompleted(s);
                });
            }
            else
            {
                onCompleted("Success");
            }
        }

        /// <summary>
        /// Expects text such as "Dname:Ann Token:abc ValidTill:2000000000 " including the trailing
        /// space. That example stores token "abc" with an expiry 2000000000 seconds after the
        /// epoch. If the pattern does not match, stored state is left unchanged.
        /// </summary>
        private static void register_token_and_continue(string username, string login_result)
        {
            var m = Regex.Match(login_result, @"Dname\:(.+) Token\:(.+) ValidTill\:(\d+) ");
            if (!m.Success)
            {
                return;
            }
            var display_name = m.Groups[1].Value;
            var tkn = m.Groups[2].Value;
            var validtime_string = m.Groups[3].Value;
            int validtime = 0;
            // A value beyond int range, such as 3000000000, fails to parse and leaves 0. setup
            // then records a null expiry, so token_valid stays false.
            int.TryParse(validtime_string, out validtime);
            setup(tkn, validtime);
            return;
        }


        /// <summary>
        /// With no token this reports "Success" without a request. Otherwise the token is copied
        /// into the query parameters before clear runs, so the server still receives it.
        /// </summary>
        public static void Logout(Action<string> onCompleted)
        {
            if (string.IsNullOrEmpty(token))
            {
                onCompleted(@"Success");
                return;
            }

            var targetURL = "Api/login.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "logout");

            PostParams p = new PostParams();

            // Clearing before the POST logs out locally whatever the server replies or whether the
            // request fails.
            clear();
            SmartRequest.POST(targetURL, gs, p, onCompleted);
        }



        /// <summary>
        /// lastTimestamp is passed unchanged as the "refresh" parameter.
        /// </summary>
        public static void TotalMessageListRequest(Action<string> onCompleted, string lastTimestamp)
        {
            var targetURL = "Api/messages.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "messageList");
            gs.Add(@"refresh", lastTimestamp);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }





        /// <summary>
        /// Fire-and-forget: the callback is empty, so the caller learns nothing about the result.
        /// </summary>
        public static void RemoveMail(long id)
        {
            var targetURL = "Api/messages.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "messageRemove");
            gs.Add(@"mess_id", id);

            SmartRequest.GET(targetURL, gs, (a) =>
            {
            }, -1, false);
        }





        /// <summary>
        /// The message text, param and icon id all travel in the query string, not in a form body.
        /// </summary>
        public static void SendMail(string receiver, string text,string param,int icon_id, Action<string> onCompleted)
        {
            var targetURL = "Api/messages.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "messageInsert");
            gs.Add(@"receiver", receiver);
            gs.Add(@"text", text);
            gs.Add(@"param", param);
            gs.Add(@"icon", icon_id);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }


        /// <summary>
        /// Sends the feedback id and client version together with the token.
        /// </summary>
        public static void Feedback_like(int id, int version,Action<string> onCompleted)
        {
            var targetURL = "Api/feedbacks.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "Feedback_like");
            gs.Add(@"feed_id", id);
            gs.Add(@"version", version);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);

        }

        /// <summary>
        /// The feedback text goes in the "testo" query parameter, together with language and
        /// version.
        /// </summary>
        public static void SendNewFeedback(string testo, int version,string language, Action<string> onCompleted)
        {
            var targetURL = "Api/feedbacks.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "newFeedback");
            gs.Add(@"testo", testo);
            gs.Add(@"lang", language);
            gs.Add(@"version", version);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }


        /// <summary>
        /// Page and sorting are sent as integers, and the language as given.
        /// </summary>
        public static void TotalFeedbackListRequest(int page, int sorting,string lang, Action<string> onCompleted)
        {
            var targetURL = "Api/feedbacks.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"sorting", sorting);
            gs.Add(@"page", page);

            gs.Add(@"lang", lang);

            gs.Add(@"intent", "feedbackList");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }



        /// <summary>
        /// Same shape as the feedback list but against the changelog endpoint, with no sorting
        /// parameter.
        /// </summary>
        public static void TotalChangelogListRequest(int page, string lang, Action<string> onCompleted)
        {
            var targetURL = "Api/changelog_utilities.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"page", page);

            gs.Add(@"lang", lang);

            gs.Add(@"intent", "changelogList");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// The four listing calls below differ only in intent: "friends", "total_list",
        /// "friendsSentRequest" and "friendsRecRequests".
        /// </summary>
        public static void ListFriends(Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "friends");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        public static void TotalListRequest(Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "total_list");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        public static void SentFriendsRequests(Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "friendsSentRequest");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        public static void ReceivedFriendsRequests(Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "friendsRecRequests");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Puts the token and intent in the query and the friend name in a POST body. The
        /// friend-management methods that follow share this shape and differ only in intent.
        /// </summary>
        public static void AddFriend(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "add_friend");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        public static void DeleteRequest(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "DeleteRequest");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        /// <summary>
        /// Sends intent "DeleteAndLockRequest".
        /// </summary>
        public static void Friends_RefuseLockInRequest(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "DeleteAndLockRequest");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        /// <summary>
        /// Sends intent "UnlockUser", paired with the lock set by Friends_RefuseLockInRequest on
        /// the same endpoint.
        /// </summary>
        public static void Friends_UnlockUser(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "UnlockUser");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        public static void AcceptReq(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "AcceptReq");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        public static void DeclineReq(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "DeclineReq");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        public static void RemoveFriend(string friend_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "remove_friend");

            PostParams ps = new PostParams()
            {
                {"friend_name", friend_name }
            };

            SmartRequest.POST(targetURL, gs, ps, onCompleted);
        }

        /// <summary>
        /// Sends the current token, which may be empty, together with the username.
        /// </summary>
        public static void ResetPassword(string username, Action<string> onCompleted)
        {
            var targetURL = "Api/login.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "reset_pass");

            gs.Add(@"username", username);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// The only call here that uses PUT. The new password goes in the form body.
        /// </summary>
        public static void ChangePassword(string temp_account_pass, Action<string> onCompleted)
        {
            var targetURL = "Api/login.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);

            gs.Add(@"intent", "change_pass");

            PostParams ps = new PostParams
            {
                {"password", temp_account_pass  }
            };

            SmartRequest.PUT(targetURL, gs, ps, onCompleted);
        }



        /// <summary>
        /// Passes a null callback, so no result reaches the caller.
        /// </summary>
        public static void deleteOpponentsSelection(string dn)
        {
            var targetURL = "Api/battle.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "deleteOpponentsSelection");
            gs.Add(@"DN", dn);

            SmartRequest.GET(targetURL, gs, null, -1, false);
        }

        /// <summary>
        /// Asks the saves endpoint for the time of the given slot. RecordSaveTime writes to the
        /// same endpoint.
        /// </summary>
        public static void GetLastSaveTimeServer(string slot, Action<string> onCompleted)
        {
            var targetURL = "Api/saves.aspx";
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "timeutc");
            gs.Add(@"slot", slot);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// The party level and class preview are converted to strings, and the name is sent as
        /// "displayName".
        /// </summary>
        public static void SendPublicGameData(string username, int level, int classPreview, Action<string> onCompleted)
        {
            var targetURL = "Api/battle.aspx";
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "UpdatePublicData");
            gs.Add(@"displayName", username);
            gs.Add(@"partyLv", level.ToString());
            gs.Add(@"classPreview", classPreview.ToString());
            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// In Azure mode this downloads saveDataBlobName from the save container into "cloud.zip"
        /// through the FileManager. The token parameters built above are used only by the FILE_GET
        /// branch.
        /// </summary>
        public static void GetLastSave(FileManager fileManager, Action<string> onCompleted)
        {
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "get_data");

            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.getFileAsync(fileManager, "cloud.zip", saveContainerName, saveDataBlobName, onCompleted);
            }
            else
            {
                SmartRequest.FILE_GET(fileManager, "save_App", gs, onCompleted, "cloud.zip");
            }
        }

        /// <summary>
        /// Passes an empty local name, so the callback receives the blob as a byte array. Outside
        /// Azure mode the callback is not called.
        /// </summary>
        public static void GetGameBlob(Action<string, byte[]> onCompleted, string idPartita)
        {
            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.getFileAsync("", "add-gp-analitics", idPartita, onCompleted);
            }
        }
        /// <summary>
        /// Builds the blob name from user_name directly rather than from publicDataBlobName. The
        /// bytes are handed to the callback.
        /// </summary>
        public static void GetLastPublicBlob(Action<string, byte[]> onCompleted, string user_name)
        {
            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.getFileAsync(string.Format(local_publicDataBlob_format, user_name), publicContainerName, string.Format(remote_publicDataBlob_format, user_name), onCompleted);
            }
        }

        /// <summary>
        /// In Azure mode this first asks for the remote blob's time. It downloads only when the
        /// time cannot be used or is not earlier than the local copy's last write.
        /// </summary>
        public static void GetLastPublicBlob(FileManager fileManager, Action<string> onCompleted, string user_name)
        {
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"friend_name", user_name);
            gs.Add(@"intent", "get_data");

            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                string blobname = string.Format(remote_publicDataBlob_format, user_name);
                string local = string.Format(local_publicDataBlob_format, user_name);
                AzureApi.getFileTimeAsync(publicContainerName, blobname, (s) =>
                {
                    // A reply "Success-<time>" whose time parses and is earlier than the local
                    // file's last write time is answered "Success" without a download. For
                    // example, remote 10:00 and local 10:05 skips the download. Any other reply, a
                    // parse failure, or a remote time that is equal or later leads to a full
                    // download.
                    if (s.StartsWith("Success"))
                    {
                        DateTimeOffset d = DateTimeOffset.MaxValue;
                        s = s.Replace("Success-", "");
                        // With DateTimeStyles.None, a time string without an offset is read as
                        // local time. The && short-circuit keeps the failed-parse value from being
                        // compared.
                        if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && d < fileManager.GetLastWriteTime(local))
                        {
                            onCompleted(@"Success");
                            return;
                        }
                    }
                    AzureApi.getFileAsync(fileManager, local, publicContainerName, blobname, onCompleted);

                });
            }
            else
            {
                SmartRequest.FILE_GET(fileManager, "blobs_App", gs, onCompleted, string.Format(local_publicDataBlob_format, user_name));
            }
        }

        /// <summary>
        /// The blob in the "add-analitics" container takes the same name as the local path. Outside
        /// Azure mode nothing is sent and the callback is not called.
        /// </summary>
        public static void SendBlobCSV(FileManager fileManage, string path, Action<string> onCompleted)
        {
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "post_data");

            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.sendFileAsync(fileManage, path, "add-analitics", path, onCompleted);
            }
        }
        /// <summary>
        /// Writes to saveDataBlobName, so setup_blob must run first to pick the user and slot.
        /// </summary>
        public static void SendSave(FileManager fileManager, string path, Action<string> onCompleted)
        {
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "post_data");

            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.sendFileAsync(fileManager, path, saveContainerName, saveDataBlobName, onCompleted);
            }
            else
            {
                SmartRequest.FILE_POST(fileManager, "save_App", gs, path, onCompleted);
            }
        }

        /// <summary>
        /// The cost value comes from the caller and is sent as a query parameter with the item
        /// name.
        /// </summary>
        public static void doomstone_purchase(int cost, string item, Action<string> onCompleted)
        {
            var targetURL = "Api/doomstoneShop.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "purchase");
            gs.Add(@"cost", cost);
            gs.Add(@"item", item);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        public static void doomstone_purchaselist(Action<string> onCompleted)
        {
            var targetURL = "Api/doomstoneShop.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "purchaselist");

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Identifies the battle by the hash sent as "hashId".
        /// </summary>
        public static void deleteProblematicBattle(string battleHash, Action<string> onCompleted)
        {
            var targetURL = "Api/battle.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "deleteProblematicBattle");
            gs.Add(@"hashId", battleHash);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Uploads under publicDataBlobName, where the display name is preferred. GetLastPublicBlob
        /// builds its name from its own argument, so a download finds this blob only when it is
        /// given that same name.
        /// </summary>
        public static void SendPublicBlob(FileManager fileManager, string path, Action<string> onCompleted)
        {
            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "post_data");

            if (storageMode == FileStorageMode.AzureBlobStorage)
            {
                AzureApi.sendFileAsync(fileManager, path, publicContainerName, publicDataBlobName, onCompleted);
            }
            else
            {
                SmartRequest.FILE_POST(fileManager, "blobs_App", gs, path, onCompleted);
            }
        }

        /// <summary>
        /// Builds the blob name from its arguments, not from saveDataBlobName, and ignores
        /// storageMode. No result is reported.
        /// </summary>
        public static void DeleteSaveBlob(string username, int slot_id)
        {
            var remote = string.Format(saveDataBlob_format, username, slot_id);
            AzureApi.deleteBlobAsync(saveContainerName, remote);
        }

        /// <summary>
        /// Sends the display name as "DN_id".
        /// </summary>
        public static void GetPublicTable(string display_name, Action<string> onCompleted)
        {
            var targetURL = "Api/battle.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "public_table");

            gs.Add(@"DN_id", display_name);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Sends the display name as "DN" to the friends endpoint.
        /// </summary>
        public static void GetSocialDetailed(string display_name, Action<string> onCompleted)
        {
            var targetURL = "Api/friends.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "social_data");

            gs.Add(@"DN", display_name);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Bodies longer than 255 UTF-16 characters are cut to their first 255, so a 300-character
        /// body loses its last 45. A null body throws at Length. No result is reported.
        /// </summary>
        public static void SendChatMessage(string room, string body)
        {
            if (body.Length > 255)
                body = body.Substring(0, 255);

            var targetURL = "Api/chat.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "insert_message");
            gs.Add(@"room", room);
            gs.Add(@"body", body);

            SmartRequest.GET(targetURL, gs, null, -1, false);
        }

        /// <summary>
        /// Sends the room and a long timestamp, which the endpoint can use to return only newer
        /// messages.
        /// </summary>
        public static void ReceiveChatMessages(string room,long timestamp, Action<string> onCompleted)
        {

            var targetURL = "Api/chat.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "get_messages");
            gs.Add(@"room", room);
            gs.Add(@"timestamp", timestamp);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);

        }

        /// <summary>
        /// Writes the data to a local file whose name holds the game id zero-padded to ten digits,
        /// so 42 gives "game_0000000042.bin". It then uploads the file to a blob of the same name
        /// in the "add-gp-analitics" container.
        /// </summary>
        public static void SendAnalitics(FileManager fm, IBinarizable analitics, int game_id)
        {

            var filename = string.Format("game_{0:0000000000}.bin",game_id);
            fm.writeToFile(filename, analitics);

            AzureApi.sendFileAsync(fm, filename, "add-gp-analitics", filename, (s) =>
            {
                // Runs whatever the upload result, so the temporary file is removed after both
                // success and failure. Delete errors are swallowed so the callback cannot throw.
                try { fm.DeleteFile(filename); } catch { }
                return;

            });
        }

        /// <summary>
        /// Records the slot together with the given md5 string. GetLastSaveTimeServer later reads
        /// the time from the same endpoint.
        /// </summary>
        public static void RecordSaveTime(string slot, string md5, Action<string> onCompleted)
        {
            var targetURL = "Api/saves.aspx";

            GetParams gs = new GetParams();
            gs.Add(@"token", token);
            gs.Add(@"intent", "save");

            gs.Add(@"slot", slot);
            gs.Add(@"md5", md5);

            SmartRequest.GET(targetURL, gs, onCompleted, -1, false);
        }

        /// <summary>
        /// Sends no parameters at all, not even the token, so it works while logged out.
        /// </summary>
        public static void getLadderInfo(Action<string> onCompleted)
        {
            SmartRequest.GET("Api/ladderInfo.aspx", new GetParams(), onCompleted, -1, false);
        }
    }
}
