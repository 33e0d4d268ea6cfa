using System;
using System.IO;
using System.Linq;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the game as the host does, with a fresh player folder, and drives it with the host's commands.</summary>
    public sealed class Game : IDisposable
    {
        public readonly GameHost Host;
        public readonly string DataDir;

        public Game(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            // A new start of the app: an earlier test's draw result may have left the back key off.
            MainGNBScene.IsBackKeyCheck = true;
            Host = new GameHost(null, DataDir);
            Host.Start();
        }

        /// <summary>The commands a new guest types from the logo to the main screen (tests/NewGuest.txt), with this nickname.</summary>
        public static string[] NewGuest(string nickname)
        {
            return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "NewGuest.txt")).Select(l => l.Replace("NICKNAME", nickname)).ToArray();
        }

        /// <summary>A new guest account on the main screen, its tutorial over (EndTutorial).</summary>
        public static Game AtMain(string nickname = "tester")
        {
            var game = AtTutorial(nickname);
            game.EndTutorial();
            return game;
        }

        /// <summary>A new guest account on the main screen as the prologue leaves it: in the tutorial.</summary>
        public static Game AtTutorial(string nickname = "tester")
        {
            var game = new Game();
            game.Run(NewGuest(nickname));
            game.WaitFor("UI Root/ui_gnb_main");
            return game;
        }

        /// <summary>Ends the account's tutorial as its last step does (UPDATE_TUTORIAL_LEVEL to TutorialLevel.MAX) and
        /// enters the main screen again, now out of the tutorial.</summary>
        public void EndTutorial()
        {
            var api = Singleton<ApiManager>.Instance;
            bool done = false;
            api.StartCoroutine(api.ApiTutorialLevel(TutorialLevel.MAX, result => done = result.isSuccess));
            for (int i = 0; i < 100 && !done; i++)
                Host.Wait(0.1f);
            UnityEngine.SceneManagement.SceneManager.LoadScene((int)SceneMode.MainGNB);
            Host.Wait(0.1f);
            WaitFor("UI Root/ui_gnb_main");
        }

        /// <summary>Past the notice and attendance popups the main screen opens with.</summary>
        public void PastEntryPopups()
        {
            Run("wait 2");
            foreach (var ok in new[] { "UI Root/ui_popup_notice_root/ui_popup_notice/btn_ok", "UI Root/ui_popup_attendance_root/ui_popup_attendance/btn_ok" })
            {
                if (Host.Find(ok) != null)
                    Run("click " + ok, "wait 1");
            }
        }

        /// <summary>The logged-in player's account in the server's store.</summary>
        public static Account Me(Game game)
        {
            return game.Host.Server.Store.Find(Singleton<AppManager>.Instance.userInfo.user_oid);
        }

        /// <summary>A command to the server with this account's session, as its client sends it.</summary>
        public static JObject Call(Server server, Account account, string cmd, JObject args = null)
        {
            var json = args ?? new JObject();
            json["CMD"] = cmd;
            json["user_oid"] = account.Oid;
            json["sessionkey"] = account.Data["account_tbl"]["sessionkey"];
            return server.Call(json);
        }

        public string Run(params string[] commands)
        {
            string output = null;
            foreach (var command in commands)
                output = Host.Execute(command);
            return output;
        }

        /// <summary>Runs frames until the object at the path is active, at most the given game time.</summary>
        public void WaitFor(string path, float seconds = 60f)
        {
            for (float t = 0; t < seconds; t += 0.1f)
            {
                var go = Host.Find(path);
                if (go != null && go.activeInHierarchy)
                    return;
                Host.Wait(0.1f);
            }
            string log = File.ReadAllText(Path.Combine(DataDir, "player.log"));
            throw new TimeoutException("never showed " + path + "\n" + Host.Show("") + "\n" + log.Substring(Math.Max(0, log.Length - 3000)));
        }

        public void Dispose()
        {
            Host.Stop();
        }
    }
}
