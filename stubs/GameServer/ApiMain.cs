// Stand-in for the game's server: the main screen's commands (banners, attendance, achievements, post box).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules (over the data tables in src/Bundles/AssetDirJson):
    //  - Banners: GET_BANNER_LIST gives the rows of ExportBanner of each area whose startdate..enddate holds now.
    //  - Welcome mail: a new account gets one mail for each row of ExportWelcomeMail.
    //  - Attendance: the first GET_EVENT_ATTENDANCE of a calendar day counts one more day
    //    (complete_count runs 1..N over the N rows of ExportAttendanceReward, then starts again at 1) and
    //    mails that day's reward to the post box; the event's title is ExportAttendance's first row.
    //  - Achievements (ExportAchievement; achv_weekly_idx 0 = normal, else weekly): the progress of a row is
    //    its goal_type counted over the account: unit_count (units owned), unit_level (the highest unit level),
    //    mail_received (mails received), clear_count (cleared stages), login (1), etc (its goal once
    //    GAME_ACHIEVEMENT_ETC named it).
    //    A row is achieved when its progress reaches achieve_goal; its reward (reward: 1 crystals, 2 gold,
    //    3 friend points, 4 AP, else a character id; reward_value of it) is paid into user_tbl or unit_tbl
    //    once, and the row moves to the completed list. Weekly rows run Monday 00:00 to the next Monday
    //    and can be claimed again each week. An achievement newly achieved after a command is reported once
    //    in sync_result.li_complete_achievement, with is_sync_achieve.
    //  - Post box: receiving a mail pays its attachment (attach_type 1 goods: attach_oid 1 crystals, 2 gold,
    //    3 friend points, 4 AP; attach_type 2 a unit of character attach_oid), attach_value of it, and marks
    //    it read; a read mail pays nothing again. Only a read mail that is not held can be removed.
    public partial class Server
    {
        partial void RegisterMain()
        {
            On("GET_BANNER_LIST", r =>
            {
                var now = DateTime.Now;
                var banners = new JObject();
                foreach (var area in new[] { "main_area", "shop_area", "friend_area" })
                {
                    banners[area] = new JArray(Table("ExportBanner")
                        .Where(b => (string)b["area"] == area && (DateTime)b["startdate"] <= now && now <= (DateTime)b["enddate"])
                        .Select(b => new JObject
                        {
                            ["no"] = b["no"],
                            ["resource_url"] = b["resource_url"],
                            ["type_id"] = b["type_id"],
                            ["value"] = b["value"],
                            ["startdate"] = b["startdate"],
                            ["enddate"] = b["enddate"],
                            ["regdate"] = b["startdate"],
                        }));
                }
                return new JObject { ["banner_tbl"] = banners };
            });

            On("GET_EVENT_ATTENDANCE", r =>
            {
                var account = r.User;
                account.Clear("is_sync_attendance");
                var rewards = Table("ExportAttendanceReward");
                var state = State(account, "attendance");
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                if ((string)state["last_day"] != today && rewards.Count > 0)
                {
                    int day = ((int?)state["complete_count"] ?? 0) % rewards.Count + 1;
                    state["complete_count"] = day;
                    state["last_day"] = today;
                    var reward = rewards[day - 1];
                    int code = (int)reward["days_reward_type"];
                    AddMail(account, "출석 보상 " + day + "일차", (string)reward["days_comment"] + " x" + (int)reward["days_reward_value"],
                        code <= 4 ? 1 : 2, code, (int)reward["days_reward_value"]);
                }
                var ev = Table("ExportAttendance").FirstOrDefault();
                return new JObject
                {
                    ["attendance_event_tbl"] = new JObject
                    {
                        ["attendance"] = new JObject { ["title"] = ev == null ? "" : ev["title"] },
                        ["reward"] = new JArray(rewards),
                        ["complete_count"] = (int?)state["complete_count"] ?? 0,
                    },
                };
            });

            On("GAME_GET_ACHIEVEMENT", r =>
            {
                r.User.Clear("is_sync_achieve");
                var answer = AchievementLists(r.User, false);
                answer.Merge(AchievementLists(r.User, true));
                return answer;
            });
            On("GAME_ACHIEVEMENT_REWARD", r => AchievementReward(r.User, Achievement(r.Get<int>("achieve_oid"), 0)));
            On("GAME_ACHIEVEMENT_WEEKLY_REWARD", r => AchievementReward(r.User, Achievement(r.Get<int>("achieve_oid"), r.Get<int>("achieve_weekly_idx"))));
            On("GAME_ACHIEVEMENT_ETC", r =>
            {
                var row = Table("ExportAchievement").FirstOrDefault(a => (int)a["achievement_oid"] == r.Get<int>("achieve_oid"));
                if (row == null)
                    throw new ApiError(2201, "no achievement");
                var etc = r.User.List("achieve_etc");
                if (!etc.Any(x => (int)x == (int)row["achievement_oid"]))
                    etc.Add((int)row["achievement_oid"]);
                return null;
            });

            On("GET_POSTBOX_REWARD", r =>
            {
                var account = r.User;
                var mail = Mail(account, r.Get<long>("postbox_oid"));
                if ((bool)mail["is_read"])
                    throw new ApiError(2102, "mail already received");
                var units = new JArray();
                int type = (int)mail["attach_type"];
                if (type == 1 || type == 2)
                    Pay(account, (int)(long)mail["attach_oid"], (int)mail["attach_value"], units);
                mail["is_read"] = true;
                var counts = State(account, "counts");
                counts["mail_received"] = ((int?)counts["mail_received"] ?? 0) + 1;
                var answer = UserTbl(account);
                answer["unit_tbl"] = units;
                return answer;
            });
            On("GET_POSTBOX_HOLD", r =>
            {
                Mail(r.User, r.Get<long>("postbox_oid"))["is_hold"] = r.Get<bool>("ishold");
                return null;
            });
            On("GET_POSTBOX_HOLD_BUNDLE", r =>
            {
                foreach (var oid in r.Get<long[]>("hold_arr_postbox_oid"))
                    Mail(r.User, oid)["is_hold"] = true;
                foreach (var oid in r.Get<long[]>("open_arr_postbox_oid"))
                    Mail(r.User, oid)["is_hold"] = false;
                return new JObject { ["postbox_tbl"] = r.User.List("postbox_tbl") };
            });
            On("GET_POSTBOX_REMOVE", r =>
            {
                var mail = Mail(r.User, r.Get<long>("postbox_oid"));
                if (!Removable(mail))
                    throw new ApiError(2103, "unread or held mail");
                mail.Remove();
                return null;
            });
            On("GET_POSTBOX_REMOVE_BUNDLE", r =>
            {
                foreach (var oid in r.Get<long[]>("arr_postbox_oid"))
                {
                    var mail = Mail(r.User, oid);
                    if (Removable(mail))
                        mail.Remove();
                }
                return new JObject { ["postbox_tbl"] = r.User.List("postbox_tbl") };
            });
            On("GET_POSTBOX_BATCH_REMOVE", r =>
            {
                foreach (var mail in r.User.List("postbox_tbl").Where(Removable).ToList())
                    mail.Remove();
                return new JObject { ["postbox_tbl"] = r.User.List("postbox_tbl") };
            });
        }

        /// <summary>A new account: the welcome mails; the achievements it starts with are not reported as new.</summary>
        partial void NewAccountMain(Account account)
        {
            foreach (var row in Table("ExportWelcomeMail"))
                AddMail(account, (string)row["subject"], (string)row["body"], (int)row["attach_type"], (long)row["attach_oid"], (int)row["attach_value"]);
            ReportAchievements(account, false);
        }

        /// <summary>After each command of a session: the achievements it made achieved.</summary>
        partial void AfterCommand(Account account)
        {
            ReportAchievements(account, true);
        }

        private static JObject State(Account account, string name)
        {
            var state = account.Data[name] as JObject;
            if (state == null)
                account.Data[name] = state = new JObject();
            return state;
        }

        private void AddMail(Account account, string subject, string body, int attachType, long attachOid, int attachValue)
        {
            account.List("postbox_tbl").Add(new JObject
            {
                ["postbox_oid"] = Store.NextOid(),
                ["subject"] = subject,
                ["body"] = body,
                ["receive_date"] = DateTime.Now,
                ["is_read"] = false,
                ["attach_type"] = attachType,
                ["attach_oid"] = attachOid,
                ["attach_value"] = attachValue,
                ["attach_unit_lv"] = attachType == 2 ? 1 : 0,
                ["attach_unit_luck"] = 0,
                ["attach_unit_boost_attk"] = 0,
                ["attach_unit_boost_hp"] = 0,
                ["attach_unit_boost_dist"] = 0,
                ["is_hold"] = false,
            });
            account.Changed("is_sync_postbox");
        }

        private static JObject Mail(Account account, long oid)
        {
            var mail = account.List("postbox_tbl").OfType<JObject>().FirstOrDefault(m => (long)m["postbox_oid"] == oid);
            if (mail == null)
                throw new ApiError(2101, "no mail " + oid);
            return mail;
        }

        private static bool Removable(JToken mail)
        {
            return (bool)mail["is_read"] && !(bool)mail["is_hold"];
        }

        /// <summary>Pays count of a reward code: 1 crystals, 2 gold, 3 friend points, 4 AP, else units of that character.</summary>
        private void Pay(Account account, int code, int count, JArray units)
        {
            var user = account.User;
            switch (code)
            {
                case 1: user["cash"] = (int)user["cash"] + count; break;
                case 2: user["game_money"] = (long)user["game_money"] + count; break;
                case 3: user["friendship_point"] = (int)user["friendship_point"] + count; break;
                case 4: user["last_energy"] = (int)user["last_energy"] + count; break;
                default:
                    for (int i = 0; i < count; i++)
                        units.Add(AddUnit(account, code));
                    break;
            }
        }

        // ---- achievements

        private JToken Achievement(int oid, int weeklyIdx)
        {
            var row = Table("ExportAchievement").FirstOrDefault(a => (int)a["achievement_oid"] == oid && (int)a["achv_weekly_idx"] == weeklyIdx);
            if (row == null)
                throw new ApiError(2201, "no achievement " + oid);
            return row;
        }

        /// <summary>This week: Monday 00:00 to the next Monday.</summary>
        private static DateTime WeekBegin()
        {
            var today = DateTime.Today;
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        }

        private static string DateText(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>The key of a row's completion: the oid, and for a weekly row also the week.</summary>
        private static string DoneKey(JToken row)
        {
            return (int)row["achv_weekly_idx"] == 0 ? ((int)row["achievement_oid"]).ToString()
                : (int)row["achievement_oid"] + "/" + (int)row["achv_weekly_idx"] + "@" + DateText(WeekBegin());
        }

        private static bool Done(Account account, JToken row)
        {
            return account.List("achieve_done").Any(k => (string)k == DoneKey(row));
        }

        private int Progress(Account account, JToken row)
        {
            switch ((string)row["goal_type"])
            {
                case "unit_count": return account.List("unit_tbl").Count;
                case "unit_level": return account.List("unit_tbl").Select(u => (int)u["unit_level"]).DefaultIfEmpty(0).Max();
                case "mail_received": return (int?)State(account, "counts")["mail_received"] ?? 0;
                case "clear_count": return account.List("clearstage_tbl").Count;
                case "login": return 1;
                case "etc": return account.List("achieve_etc").Any(x => (int)x == (int)row["achievement_oid"]) ? (int)row["achieve_goal"] : 0;
            }
            return 0;
        }

        private bool Achieved(Account account, JToken row)
        {
            return Progress(account, row) >= (int)row["achieve_goal"];
        }

        /// <summary>One row as the client reads it (ApiAchieveData or ApiAchieveWeeklyData).</summary>
        private JObject AchievementData(Account account, JToken row, bool done)
        {
            int goal = (int)row["achieve_goal"];
            var data = new JObject
            {
                ["achievement_oid"] = row["achievement_oid"],
                ["subject"] = row["subject"],
                ["content"] = row["content"],
                ["location_type"] = row["location_type"],
                ["location_value"] = row["location_value"],
                ["achieve_value"] = done ? goal : Math.Min(Progress(account, row), goal),
                ["achieve_goal"] = goal,
                ["is_achieve"] = done || Achieved(account, row),
            };
            if ((int)row["achv_weekly_idx"] == 0)
            {
                data["reward"] = new JArray(new JObject { ["Reward"] = row["reward"], ["Count"] = row["reward_value"] });
                data["begin_date"] = null;
                data["end_date"] = null;
            }
            else
            {
                data["achv_weekly_idx"] = row["achv_weekly_idx"];
                data["reward"] = row["reward"];
                data["reward_value"] = row["reward_value"];
                data["begin_date"] = DateText(WeekBegin());
                data["end_date"] = DateText(WeekBegin().AddDays(7).AddSeconds(-1));
            }
            return data;
        }

        private JObject AchievementLists(Account account, bool weekly)
        {
            var rows = Table("ExportAchievement").Where(a => ((int)a["achv_weekly_idx"] != 0) == weekly).ToList();
            string name = weekly ? "achieve_weekly" : "achieve";
            return new JObject
            {
                [name + "_tbl"] = new JArray(rows.Where(a => !Done(account, a)).Select(a => AchievementData(account, a, false))),
                [name + "_complete_tbl"] = new JArray(rows.Where(a => Done(account, a)).Select(a => AchievementData(account, a, true))),
            };
        }

        private JObject AchievementReward(Account account, JToken row)
        {
            if (Done(account, row))
                throw new ApiError(2203, "reward already received");
            if (!Achieved(account, row))
                throw new ApiError(2202, "not achieved");
            var units = new JArray();
            Pay(account, (int)row["reward"], (int)row["reward_value"], units);
            account.List("achieve_done").Add(DoneKey(row));
            var answer = UserTbl(account);
            answer["unit_tbl"] = units;
            answer.Merge(AchievementLists(account, (int)row["achv_weekly_idx"] != 0));
            return answer;
        }

        /// <summary>Rows achieved and not yet reported go to li_complete_achievement, with is_sync_achieve (when told).</summary>
        private void ReportAchievements(Account account, bool tell)
        {
            var reported = account.List("achieve_reported");
            foreach (var row in Table("ExportAchievement"))
            {
                string key = DoneKey(row);
                if (reported.Any(k => (string)k == key) || Done(account, row) || !Achieved(account, row))
                    continue;
                reported.Add(key);
                if (tell)
                    account.Completed((int)row["achievement_oid"]);
            }
        }
    }
}
