// Stand-in for the app's API server: the /api calls and /voice/speech, with users, talk logs, level
// and hearts, coupons and reminders kept in memory. Field names are the client's JSON keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace ApiServer
{
    /// <summary>An answer with a non-zero code: sent as the envelope's error.</summary>
    public class ApiError : Exception
    {
        public int code;
        public string title;
        public string text;

        public ApiError(int code, string title, string text) : base(title)
        {
            this.code = code;
            this.title = title;
            this.text = text;
        }
    }

    public class Level
    {
        public int lv;
        public int hearts;
        public int addedHearts;
        public bool coupon;
        public string bonusMessage = "";
    }

    public class TalkLog
    {
        public int id;
        public string agentId = "";
        public string saying = "";
        public string voice = "";
        public int emotionCode;
        public int expressionCode;
        public int motionCode;
        public int commandCode;
        public string commandData = "";
        public long createdAt;
        public Level level = new Level();
    }

    public class CouponMaster
    {
        public int id;
        public string title;
        public string remark;
        public string term;
        public string imageUrl;
        public long startedAt;
        public long finishedAt;
        public long createdAt;
        public long updatedAt;
    }

    public class Coupon
    {
        public int couponId;
        public int state;
        public bool read;
        public long createdAt;
        public long updatedAt;
        public CouponMaster coupon;
        [JsonIgnore] public string qr;
    }

    public class Reminder
    {
        public int id;
        public string title;
        public string text;
        public long time;
    }

    public class Api
    {
        public const int HeartsPerLevel = 5;
        public static readonly string[] Agents = { "a01", "a02" };
        // Command codes (TalkLogModel.CommandCodeType).
        private const int SLEEP = 1, REMINDER_UPDATED = 2, REPRO_EVENT_TRACKING = 3, SPECIAL_COUPON = 4, QUIZ_ONGOING = 5, TUNE_INFO = 6;
        private static readonly string[] _idleLines = { "ねえ、何か話そうよ。", "今日はどんな一日だった？", "最近のお気に入りを教えて！" };
        private static readonly string[][] _songs = {
            new[] { "Loopback Band", "Localhost Blues" },
            new[] { "The Stand-ins", "Port 8765" },
            new[] { "Null Pointer", "Frame by Frame" },
        };

        private class AgentState
        {
            public List<TalkLog> logs = new List<TalkLog>();
            public int hearts;
            public int talks;
        }

        private class User
        {
            public Dictionary<string, AgentState> agents = new Dictionary<string, AgentState>();
            public List<Coupon> coupons = new List<Coupon>();
            public List<Reminder> reminders = new List<Reminder>();
            public int songs;
            public bool redeemed;
            public long lastLogin;

            public AgentState Agent(string id)
            {
                if (!agents.TryGetValue(id, out var s)) agents[id] = s = new AgentState();
                return s;
            }
        }

        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        private readonly string _root;
        private int _nextLogId = 1;
        private int _nextReminderId = 1;

        public Api(string root)
        {
            _root = root;
        }

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>Answers one /api call; returns the envelope's data or throws ApiError.</summary>
        public object Call(string name, string token, JsonElement data)
        {
            if (name == "login") return _Login(token);
            if (string.IsNullOrEmpty(token) || !_users.TryGetValue(token, out var user))
            {
                throw new ApiError(101, "認証エラー", "ログイン情報が無効です。アプリを再起動してください。");
            }
            switch (name)
            {
                case "talk": return _Talk(user, data);
                case "talk_log": return _TalkLog(user, data);
                case "reminder": return user.reminders.ToArray();
                case "coupon": return _Coupons(user, Bool(data, "read"));
                case "coupon_qr": return _CouponQR(user, Int(data, "couponId"), Str(data, "qr"));
                case "coupon_use": return _CouponUse(user, Int(data, "couponId"));
                default: throw new ApiError(100, "不正なリクエスト", "不明な API です: " + name);
            }
        }

        public static object Speech(JsonElement data)
        {
            var text = Str(data, "text");
            if (text.Length == 0) throw new ApiError(100, "不正なリクエスト", "音声にするテキストがありません。");
            return new { speech = Convert.ToBase64String(Media.Speech(text)) };
        }

        private object _Login(string token)
        {
            // An empty token makes a new user; an unknown one (e.g. kept from an earlier server run) is adopted.
            if (string.IsNullOrEmpty(token)) token = Guid.NewGuid().ToString("N");
            if (!_users.TryGetValue(token, out var user))
            {
                user = _users[token] = new User();
                _AddCoupon(user, "ドリンク1杯無料", 1);
                _AddCoupon(user, "デザート10%オフ", 2);
            }
            int hour = DateTime.Now.Hour;
            long newest = Pages.News.Max(n => new DateTimeOffset(n.date).ToUnixTimeMilliseconds());
            // News is new when its newest item came after the user's previous login (a first login always has news).
            bool news = user.lastLogin == 0 || newest > user.lastLogin;
            user.lastLogin = Now();
            var alert = Environment.GetEnvironmentVariable("API_SERVER_ALERT");
            var bundle = Pages.StickerBundle;
            return new {
                user = new { userToken = token },
                login = Background == "image"
                    ? (object)new { isNightTime = hour >= 18 || hour < 6, isBgExists = true, imageUrl = _root + "/images/background.png",
                                    news, updatedAt = newest }
                    : new { isNightTime = Background == "night", isBgExists = false, news, updatedAt = newest },
                alert = string.IsNullOrEmpty(alert)
                    ? (object)new { userToken = token }
                    : new { userToken = token, title = "お知らせ", message = alert },
                asset = new { userToken = token, assetUrl = _root + "/assets/stickers.bundle", version = 1, size = bundle.Length },
                session = true,
            };
        }

        /// <summary>The stage background login offers: "image" (a downloaded one), "day" or "night" (the app's own).</summary>
        public static string Background = Environment.GetEnvironmentVariable("API_SERVER_BG") ?? "image";

        private TalkLog[] _Talk(User user, JsonElement data)
        {
            var agentId = _AgentId(data);
            var saying = Str(data, "saying");
            var reminderIds = data.TryGetProperty("reminderIds", out var r) && r.ValueKind == JsonValueKind.Array
                ? r.EnumerateArray().Select(e => e.GetInt32()).ToArray() : new int[0];
            var tracks = _TrackCodes(data);
            var state = user.Agent(agentId);
            state.talks++;
            long now = Now();
            var result = new List<TalkLog>();
            if (saying.Length > 0) result.Add(new TalkLog { id = _nextLogId++, saying = saying, createdAt = now });

            var lines = new List<TalkLog>();
            var lower = saying.ToLowerInvariant();
            var sticker = Regex.Match(saying, "^@([0-9]+)@$");
            if (reminderIds.Length > 0)
            {
                foreach (var id in reminderIds.Take(2))
                {
                    var rem = user.reminders.FirstOrDefault(x => x.id == id);
                    lines.Add(_Line(rem != null ? rem.title + "の時間だよ。" + rem.text : "そのリマインダーは見つからなかったよ。"));
                }
            }
            else if (saying.Length == 0)
            {
                lines.Add(_Line(_idleLines[state.talks % _idleLines.Length]));
            }
            else if (sticker.Success)
            {
                lines.Add(_Line("スタンプ" + sticker.Groups[1].Value + "番、ありがとう！"));
            }
            else if (_Has(lower, "sleep", "おやすみ"))
            {
                lines.Add(_Line("おやすみなさい。また明日ね。", SLEEP));
            }
            else if (_Has(lower, "reminder", "リマインダー"))
            {
                var rem = new Reminder { id = _nextReminderId++, title = "リマインダー", text = saying, time = now + 60000 };
                user.reminders.Add(rem);
                lines.Add(_Line("1分後にお知らせするね。", REMINDER_UPDATED));
            }
            else if (_Has(lower, "event", "イベント"))
            {
                lines.Add(_Line("イベントに参加してくれてありがとう！", REPRO_EVENT_TRACKING, "{\"eventId\":1,\"eventName\":\"talk_event\"}"));
            }
            else if (_Has(lower, "coupon", "クーポン"))
            {
                _AddCoupon(user, "スペシャルクーポン", 1);
                lines.Add(_Line("スペシャルクーポンをプレゼント！", SPECIAL_COUPON));
            }
            else if (_Has(lower, "song", "曲"))
            {
                int n = user.songs++ % _songs.Length + 1;
                var song = _songs[n - 1];
                lines.Add(_Line("おすすめの曲を紹介するね。"));
                var info = JsonSerializer.Serialize(new {
                    artistName = song[0], trackName = song[1],
                    previewURL = _root + "/preview/" + n + ".m4a", trackViewURL = _root + "/store?track=" + n,
                });
                lines.Add(_Line("__SONG_INFO__", TUNE_INFO, info, ""));
            }
            else if (_Has(lower, "quiz", "クイズ"))
            {
                lines.Add(_Line("クイズだよ！1たす1は？", QUIZ_ONGOING));
            }
            else
            {
                lines.Add(_Line("「" + saying + "」だね。"));
            }
            if (saying.Length > 0 && lines.Count < 2 && tracks.Contains("1")) lines.Add(_Line("クーポン、見てくれたんだね。"));
            if (saying.Length > 0 && lines.Count < 2 && tracks.Contains("2")) lines.Add(_Line("さっきの曲、どうだった？"));

            // Every agent line carries the user's level and hearts as they stand at that line. The reply's last line earns
            // the heart for the user's line, and only it carries what was earned (added hearts, the coupon, the bonus
            // message), so no later line of the reply overwrites that before the level-up window shows it.
            foreach (var line in lines)
            {
                line.level = saying.Length > 0 && line == lines[lines.Count - 1] ? _AddHeart(user, state) : _Level(state);
                line.id = _nextLogId++;
                line.agentId = agentId;
                line.createdAt = now;
                int h = Media.Hash(line.saying) + state.talks;
                line.motionCode = h % 3;
                line.expressionCode = line.saying.Length % 3;
                line.emotionCode = line.saying.Contains("！") ? 1 : line.saying.Contains("？") ? 2 : 0;
            }
            result.AddRange(lines);
            state.logs.AddRange(result);
            return result.ToArray();
        }

        /// <summary>The level and hearts the user has with this agent now.</summary>
        private static Level _Level(AgentState state)
        {
            return new Level { lv = 1 + state.hearts / HeartsPerLevel, hearts = state.hearts };
        }

        private Level _AddHeart(User user, AgentState state)
        {
            int before = _Level(state).lv;
            state.hearts++;
            var level = _Level(state);
            level.addedHearts = 1;
            if (level.lv > before)
            {
                // Every even level grants a coupon.
                level.coupon = level.lv % 2 == 0;
                if (level.coupon) _AddCoupon(user, "レベル" + level.lv + "達成記念クーポン", 1);
                level.bonusMessage = level.coupon ? "記念にクーポンをプレゼント！" : "これからもよろしくね！";
            }
            return level;
        }

        private TalkLog[] _TalkLog(User user, JsonElement data)
        {
            var logs = user.Agent(_AgentId(data)).logs;
            int last = Int(data, "id"), limit = Int(data, "limit");
            if (limit <= 0) limit = 100;
            // id 0 asks for the newest entries; another id for the entries before it.
            var older = logs.Where(l => last <= 0 || l.id < last).ToList();
            return older.Skip(Math.Max(0, older.Count - limit)).ToArray();
        }

        private Coupon[] _Coupons(User user, bool read)
        {
            var list = user.coupons.ToArray();
            if (read)
            {
                foreach (var c in list.Where(c => !c.read))
                {
                    c.read = true;
                    c.updatedAt = Now();
                }
            }
            return list;
        }

        private object _CouponQR(User user, int couponId, string qr)
        {
            var c = _Coupon(user, couponId, 1);
            if (qr != c.qr) throw new ApiError(110, "読み取りエラー", "このクーポンのQRコードではありません。もう一度読み取ってください。");
            c.state = 2;
            c.updatedAt = Now();
            // The member question comes with the user's first redeem.
            int flag = user.redeemed ? 0 : 1;
            user.redeemed = true;
            return new { userCoupon = c, confirmMemberFlag = flag };
        }

        private object _CouponUse(User user, int couponId)
        {
            var c = _Coupon(user, couponId, 2);
            c.state = 3;
            c.updatedAt = Now();
            return new { userCoupon = c };
        }

        private Coupon _Coupon(User user, int couponId, int state)
        {
            var c = user.coupons.FirstOrDefault(x => x.couponId == couponId);
            if (c == null || c.state != state) throw new ApiError(111, "クーポンエラー", "このクーポンは現在ご利用いただけません。");
            return c;
        }

        private void _AddCoupon(User user, string title, int state)
        {
            long now = Now();
            // Ids count per user: each new user's coupons are 1 and 2 (QR texts COUPON-1, COUPON-2).
            int id = user.coupons.Count + 1;
            user.coupons.Add(new Coupon {
                couponId = id, state = state, createdAt = now, updatedAt = now, qr = "COUPON-" + id,
                coupon = new CouponMaster {
                    id = id, title = title, remark = "店内スタッフに画面を提示してください。", term = "1回限り有効です。",
                    imageUrl = _root + "/images/coupon_" + id + ".png",
                    startedAt = now, finishedAt = now + 30L * 24 * 3600 * 1000, createdAt = now, updatedAt = now,
                },
            });
        }

        private static TalkLog _Line(string saying, int command = 0, string commandData = "", string voice = null)
        {
            return new TalkLog { saying = saying, voice = voice ?? saying, commandCode = command, commandData = commandData };
        }

        private static string _AgentId(JsonElement data)
        {
            var id = Str(data, "agentId");
            if (!Agents.Contains(id)) throw new ApiError(102, "エラー", "キャラクターが見つかりません: " + id);
            return id;
        }

        /// <summary>trackCode is a number (0, 1, 2) or the string "1,2".</summary>
        private static string[] _TrackCodes(JsonElement data)
        {
            if (!data.TryGetProperty("trackCode", out var t)) return new string[0];
            return (t.ValueKind == JsonValueKind.String ? t.GetString() : t.GetRawText()).Split(',');
        }

        private static bool _Has(string lower, string english, string japanese)
        {
            return lower.Contains(english) || lower.Contains(japanese);
        }

        public static string Str(JsonElement o, string name)
        {
            return o.ValueKind == JsonValueKind.Object && o.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String
                ? v.GetString() : "";
        }

        public static int Int(JsonElement o, string name)
        {
            return o.ValueKind == JsonValueKind.Object && o.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number
                ? v.GetInt32() : 0;
        }

        public static bool Bool(JsonElement o, string name)
        {
            return o.ValueKind == JsonValueKind.Object && o.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
        }
    }
}
