using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class QuestTests
    {
        private readonly ITestOutputHelper output;

        public QuestTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        private string State()
        {
            var gm = GameManager.Instance;
            if (gm == null)
                return "no game " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var s = "state " + gm.CurrentState + " round " + GameDataBase.Instance.Record.currentRound + " turn " + GameDataBase.Instance.Record.currentTurn + " userHP " + Unit.UserHP + "/" + Unit.UserMaxHP + "\n";
            foreach (var u in EntityManager.UserUnitList.Concat(EntityManager.MobUnitList))
                s += "  " + u.name + " hp " + u.HP + " pos " + u.CenterPosition + (u.IsAlive ? "" : " dead") + "\n";
            return s;
        }

        [Fact]
        public void Scratch()
        {
            using (var game = Game.AtMain("scratch"))
            {
                game.Host.Server.Call(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = "helper", ["device_id"] = "x" });
                game.Run(File.ReadAllLines("/tmp/h10-nav.txt"));
                game.Run("click UI Root/ui_quest_team/btn_start", "wait 8");
                output.WriteLine(State());
                foreach (var line in File.ReadAllLines("/tmp/h10-play.txt"))
                {
                    game.Run(line);
                    output.WriteLine(line + "\n" + State());
                }
                foreach (var line in File.ReadAllLines("/tmp/h10-result.txt"))
                {
                    var o = game.Run(line);
                    output.WriteLine(line + "\n" + o);
                }
                foreach (var line in File.ReadAllLines("/tmp/h10-play2.txt"))
                {
                    var o = game.Run(line);
                    output.WriteLine(line + "\n" + o + "\n" + State());
                }
                var log = File.ReadAllText(Path.Combine(game.DataDir, "player.log"));
                output.WriteLine(log.Substring(0, Math.Min(6000, log.Length)));
            }
        }
    }
}
