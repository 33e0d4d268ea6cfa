// Stand-in for the game's server: the unit commands (teams, enhance, over-level, evolution, mutation, lock, sell,
// luck sphere, cubes). Each outcome follows the plainest rule over the data tables the client ships, the same
// rules the client uses for its previews (UserCharacter, UIUpgradeUnit, UIEvolutionUpgrade, UIMutationUpgrade).
// Rules in short (details at each command):
//  - Enhance: exp = sum of material level x mat_exp (x1.5 same element), capped one below the grade's top level;
//    gold = upgrade_price x base level (1 at the top) x materials; result always "Success".
//  - Over-level: the ExportUnitOverLevel row for level_upgrade + 1 (up to the grade's overlevel_count).
//  - Evolution / mutation: the unit becomes evo_unit_id / mut_unit_id at level 1; ExportUnitEvolution / Mutation
//    give price and materials; materials the client only counts are taken spare ones first (no team, not held).
//  - Sell: character sell_price + level x grade sell_price each; held units refused.
//  - A character got (new unit, evolution, mutation) is marked Get in collection_tbl (is_sync_collection).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // Error codes of the unit commands (texts in ExportServerText_<lang>).
        public const int ErrorGold = 3101;
        public const int ErrorNoUnit = 3102;
        public const int ErrorMaterial = 3103;
        public const int ErrorHeld = 3104;
        public const int ErrorCondition = 3105;

        // Character types and limits as ExportCharacter numbers them (CharacterType, CharacterLimitType).
        private const int TypeBoost = 3;
        private const int TypeGold = 6;
        private const int TypeLuckyGem = 8;
        private const int LimitNoUpgrade = 2;
        private const int LimitNoSell = 8;

        partial void RegisterUnit()
        {
            // Teams: every team sent replaces the stored team of the same deck_oid; the one in deck_use_tbl is in use.
            On("MAKE_TEAM", r =>
            {
                var decks = r.User.List("deck_tbl");
                foreach (var team in r.Json["deck_tbl"].OfType<JObject>())
                {
                    var deck = decks.OfType<JObject>().FirstOrDefault(d => (long)d["deck_oid"] == (long)team["deck_oid"]);
                    if (deck == null)
                        continue;
                    foreach (var slot in new[] { "leader", "unit1", "unit2" })
                        deck[slot] = (long?)team[slot] ?? 0;
                }
                long use = (long)r.Json["deck_use_tbl"]["deck_oid"];
                foreach (var deck in decks.OfType<JObject>())
                    deck["is_use"] = (long)deck["deck_oid"] == use;
                return null;
            });

            On("SET_UNIT_HOLD", r =>
            {
                NeedUnit(r.User, r.Get<long>("unit_oid"))["ishold"] = r.Get<bool>("ishold");
                return null;
            });

            // Sell: the units go and the gold is each one's price as the client shows it (UserCharacter.GetSellPrice):
            // the character's sell_price + level * ExportUnitGradeCost.sell_price. Held and NO_SELL units are refused.
            On("UNIT_SELL", r =>
            {
                var units = r.Get<long[]>("foodunit_oid").Select(oid => NeedUnit(r.User, oid)).ToList();
                if (units.Any(u => (bool)u["ishold"]))
                    throw new ApiError(ErrorHeld, "held unit");
                if (units.Any(u => (((int?)Character(u)["limit_type"] ?? 0) & LimitNoSell) != 0))
                    throw new ApiError(ErrorCondition, "unit not for sale");
                long gold = units.Sum(u => (long)(int)Character(u)["sell_price"] + UnitLevel(u) * (int)GradeCost(u)["sell_price"]);
                foreach (var u in units)
                    RemoveUnit(r.User, u);
                r.User.User["game_money"] = (long)r.User.User["game_money"] + gold;
                return UserTbl(r.User);
            });

            On("UNIT_STRENGTHEN", r => Strengthen(r));
            On("UNIT_STRENGTHEN_FOR_TUTORIAL", r => Tutorial(r, Strengthen));
            On("UNIT_OVER_LEVEL", r => OverLevel(r));
            On("UNIT_OVER_LEVEL_FOR_TUTORIAL", r => Tutorial(r, OverLevel));
            On("UNIT_EVOLUTION", r => Evolution(r));
            On("UNIT_EVOLUTION_FOR_TUTORIAL", r => Tutorial(r, Evolution));
            On("UNIT_MUTATION", r => Mutation(r));

            // Luck sphere: a sphere unit with an ExportUnitLuckSphere row (sphere_id = its character) and at least
            // need_luck luck becomes a new level-1 unit of luck_id that keeps the sphere's luck; the price is charged.
            On("UNIT_LUCKYSPHERE", r =>
            {
                var account = r.User;
                var sphere = NeedUnit(account, r.Get<long>("unit_oid"));
                var row = Table("ExportUnitLuckSphere").FirstOrDefault(x => (int)x["sphere_id"] == (int)sphere["unit_table_index"]);
                if (row == null || (int)sphere["unit_luck_point"] < (int)row["need_luck"])
                    throw new ApiError(ErrorCondition, "no luck sphere");
                Charge(account, (int)row["price"]);
                RemoveUnit(account, sphere);
                var unit = AddUnit(account, (int)row["luck_id"]);
                unit["unit_luck_point"] = sphere["unit_luck_point"];
                var answer = UserTbl(account);
                answer["unit_tbl"] = unit;
                return answer;
            });

            // Cube pickup: the sphere unit is used up for a cube of the first ExportCubeSkill row of its element, when the
            // ExportCube row of that element and luck is usable (Usedby); that row's price is charged.
            On("PICKUP_CUBE", r =>
            {
                var account = r.User;
                var sphere = NeedUnit(account, r.Get<long>("unit_oid"));
                int element = (int)Character(sphere)["element"];
                var cost = Table("ExportCube").FirstOrDefault(x => (int)x["met_element"] == element && (int)x["met_luckvalue"] == (int)sphere["unit_luck_point"]);
                var skill = Table("ExportCubeSkill").FirstOrDefault(x => (int)x["element"] == element);
                if (cost == null || !(bool)cost["Usedby"] || skill == null)
                    throw new ApiError(ErrorCondition, "no cube for this unit");
                Charge(account, (int)cost["price"]);
                RemoveUnit(account, sphere);
                var cube = new JObject { ["cube_id"] = Store.NextOid(), ["cube_table_index"] = skill["id"], ["cube_upgrade"] = 0 };
                account.List("cube_tbl").Add(cube);
                var answer = UserTbl(account);
                answer["result_unit_tbl"] = new JArray(UnitResult(sphere, Material));
                answer["result_cube_tbl"] = cube;
                return answer;
            });

            // Cube equip: the unit takes the cube's skill (unit_equip_cubeid) and the cube leaves the list.
            On("EQUIP_CUBE", r =>
            {
                var account = r.User;
                var cube = NeedCube(account, r.Get<long>("cube_oid"));
                var unit = NeedUnit(account, r.Get<long>("unit_oid"));
                unit["unit_equip_cubeid"] = cube["cube_table_index"];
                cube.Remove();
                return new JObject { ["unit_tbl"] = unit };
            });

            // Cube reward: the cube leaves the list and one unit of the first Gold-type character is given instead.
            On("REWARD_CUBE", r =>
            {
                var account = r.User;
                var cube = NeedCube(account, r.Get<long>("cube_oid"));
                var gold = Table("ExportCharacter").FirstOrDefault(c => (int)c["char_type"] == TypeGold);
                if (gold == null)
                    throw new ApiError(ErrorCondition, "no reward");
                cube.Remove();
                return new JObject { ["unit_tbl"] = new JArray(AddUnit(account, (int)gold["char_id"])) };
            });
        }

        private const int OverLevelDone = 3, EvolutionDone = 4, MutationDone = 5, EnchantDone = 6, Material = 7;

        /// <summary>The _FOR_TUTORIAL commands: the command, then the account's tutorial step.</summary>
        private JObject Tutorial(Request r, Func<Request, JObject> command)
        {
            var answer = command(r);
            r.User.User["tutorial_level"] = r.Get<int>("tutorial_level");
            answer["user_tbl"] = r.User.User.DeepClone();
            return answer;
        }

        /// <summary>
        /// Enhance, as the client previews it (UIUpgradeUnit.ApplyMaterialData): each material adds its level * mat_exp
        /// (x1.5 when its element is the base's) to the experience and its ultimate_exp to the ultimate experience, both
        /// capped one below the grade's top; luck from materials of the same person and lucky gems, boosts from materials
        /// of the same person and boost units (ExportBoostStat), each capped at the character's maximum. The gold is
        /// ExportUnitGradeCost.upgrade_price * the base's level (1 at max level) * the number of materials. The result is
        /// always "Success".
        /// </summary>
        private JObject Strengthen(Request r)
        {
            var account = r.User;
            var baseUnit = NeedUnit(account, r.Get<long>("unit_oid"));
            var baseChar = Character(baseUnit);
            if ((((int?)baseChar["limit_type"] ?? 0) & LimitNoUpgrade) != 0)
                throw new ApiError(ErrorCondition, "unit cannot be enhanced");
            long[] oids = r.Get<long[]>("foodunit_oid");
            if (oids.Length == 0 || oids.Contains((long)baseUnit["unit_oid"]) || oids.Distinct().Count() != oids.Length)
                throw new ApiError(ErrorMaterial, "bad materials");
            var materials = oids.Select(oid => NeedUnit(account, oid)).ToList();
            if (materials.Any(u => (bool)u["ishold"]))
                throw new ApiError(ErrorHeld, "held unit");

            int grade = (int)baseChar["grade"];
            int level = UnitLevel(baseUnit);
            int price = (int)GradeCost(baseUnit)["upgrade_price"] * (level == MaxLevel(grade) ? 1 : level) * materials.Count;
            Charge(account, price);

            int exp = 0, ultimate = 0, luck = 0, attack = 0, distance = 0, hp = 0;
            foreach (var m in materials)
            {
                var c = Character(m);
                float value = UnitLevel(m) * (int)c["mat_exp"];
                if ((int)c["element"] == (int)baseChar["element"])
                    value *= 1.5f;
                exp += (int)value;
                ultimate += (int)c["ultimate_exp"];
                if ((int)c["char_type"] == TypeBoost)
                {
                    var boost = Table("ExportBoostStat").FirstOrDefault(b => (int)b["char_id"] == (int)c["char_id"]);
                    if (boost != null)
                    {
                        attack += (int)boost["attack"];
                        distance += (int)boost["distance"];
                        hp += (int)boost["hp"];
                    }
                }
                else if ((int)c["char_type"] == TypeLuckyGem)
                {
                    luck += (int)m["unit_luck_point"];
                }
                else if ((int)c["person_id"] == (int)baseChar["person_id"])
                {
                    luck += (int)m["unit_luck_point"];
                    attack += (int)m["boost_attack"];
                    distance += (int)m["boost_distance"];
                    hp += (int)m["boost_hp"];
                }
            }

            var top = LevelExp(grade, MaxLevel(grade));
            int total = (int)baseUnit["unit_total_exp"] + exp;
            if (top != null && total >= (int)top["next_exp"])
                total = (int)top["next_exp"] - 1;
            baseUnit["unit_total_exp"] = total;
            baseUnit["unit_level"] = LevelOf(grade, total);
            var ultimateTop = Table("ExportUnitUltimateLevelExp").LastOrDefault(x => (int)x["grade"] == grade);
            int ultimateTotal = (int)baseUnit["ultimateskill_exp"] + ultimate;
            if (ultimateTop != null && ultimateTotal >= (int)ultimateTop["next_exp"])
                ultimateTotal = (int)ultimateTop["next_exp"] - 1;
            baseUnit["ultimateskill_exp"] = ultimateTotal;
            baseUnit["unit_luck_point"] = Math.Min((int)baseUnit["unit_luck_point"] + luck, (int)baseChar["max_luck_point"]);
            baseUnit["boost_attack"] = Math.Min((int)baseUnit["boost_attack"] + attack, (int)baseChar["max_boost_attack"]);
            baseUnit["boost_distance"] = Math.Min((int)baseUnit["boost_distance"] + distance, (int)baseChar["max_boost_distance"]);
            baseUnit["boost_hp"] = Math.Min((int)baseUnit["boost_hp"] + hp, (int)baseChar["max_boost_hp"]);
            foreach (var m in materials)
                RemoveUnit(account, m);

            var answer = UserTbl(account);
            answer["unit_tbl"] = baseUnit;
            answer["enchant_tbl"] = new JObject { ["level"] = baseUnit["unit_level"], ["exp"] = exp, ["result"] = "Success" };
            answer["result_unit_tbl"] = new JArray(new[] { UnitResult(baseUnit, EnchantDone) }.Concat(materials.Select(m => UnitResult(m, Material))));
            return answer;
        }

        /// <summary>
        /// Over-level: the ExportUnitOverLevel row of the character's overlevel_id for level_upgrade + 1 (while below the
        /// grade's overlevel_count) names the price and the materials (units of each material character other than the base,
        /// as UIOverLevelUpgrade counts them).
        /// </summary>
        private JObject OverLevel(Request r)
        {
            var account = r.User;
            var baseUnit = NeedUnit(account, r.Get<long>("unit_oid"));
            var c = Character(baseUnit);
            int next = (int)baseUnit["unit_level_upgrade"] + 1;
            var row = next > (int)GradeCost(baseUnit)["overlevel_count"] ? null
                : Table("ExportUnitOverLevel").FirstOrDefault(x => (int)x["overlevel_id"] == (int)c["overlevel_id"] && (int)x["level_upgrade"] == next);
            if (row == null)
                throw new ApiError(ErrorCondition, "no over-level");
            var materials = TakeMaterials(account, baseUnit, row, false);
            Charge(account, (int)row["price"]);
            baseUnit["unit_level_upgrade"] = next;
            return Changed(account, baseUnit, materials, OverLevelDone);
        }

        /// <summary>
        /// Evolution: a unit at its grade's top level whose character has an evolution_id and a grade below SSR becomes
        /// the ExportUnitEvolution row's evo_unit_id, with experience and over-level back to 0 and the rest kept (as
        /// UIEvolutionUpgrade previews it); the price is charged and the materials are units of each material character
        /// other than the base.
        /// </summary>
        private JObject Evolution(Request r)
        {
            var account = r.User;
            var baseUnit = NeedUnit(account, r.Get<long>("unit_oid"));
            var c = Character(baseUnit);
            var row = Table("ExportUnitEvolution").FirstOrDefault(x => (int)x["evolution_id"] == (int)c["evolution_id"] && (int)c["evolution_id"] != 0);
            if (row == null || (int)c["grade"] >= 4 || UnitLevel(baseUnit) < MaxLevel((int)c["grade"]))
                throw new ApiError(ErrorCondition, "cannot evolve");
            var materials = TakeMaterials(account, baseUnit, row, false);
            Charge(account, (int)row["price"]);
            return Changed(account, Become(account, baseUnit, (int)row["evo_unit_id"]), materials, EvolutionDone);
        }

        /// <summary>
        /// Mutation: the ExportUnitMutation row "no" of the character's mutation_id, for a unit at its grade's top level,
        /// turns it into mut_unit_id like an evolution; the materials are units of each material character other than the
        /// base that are not held and have at least the row's luck (as UIMutationUpgrade counts them).
        /// </summary>
        private JObject Mutation(Request r)
        {
            var account = r.User;
            var baseUnit = NeedUnit(account, r.Get<long>("unit_oid"));
            var c = Character(baseUnit);
            var row = Table("ExportUnitMutation").FirstOrDefault(x => (int)x["no"] == r.Get<int>("no") && (int)x["mutation_id"] == (int)c["mutation_id"]);
            if (row == null || UnitLevel(baseUnit) < MaxLevel((int)c["grade"]))
                throw new ApiError(ErrorCondition, "cannot mutate");
            var materials = TakeMaterials(account, baseUnit, row, true);
            Charge(account, (int)row["price"]);
            return Changed(account, Become(account, baseUnit, (int)row["mut_unit_id"]), materials, MutationDone);
        }

        /// <summary>The base unit as another character: level 1, no over-level, the new character's skills, the rest kept.</summary>
        private JObject Become(Account account, JObject unit, int charId)
        {
            var c = Table("ExportCharacter").First(x => (int)x["char_id"] == charId);
            unit["unit_table_index"] = charId;
            unit["unit_total_exp"] = 0;
            unit["unit_level"] = 1;
            unit["unit_level_upgrade"] = 0;
            unit["ultimateskill"] = (int?)c["skill_ultimate"] ?? 0;
            unit["activeskill"] = (int?)c["skill_active"] ?? 0;
            Collect(account, charId);
            return unit;
        }

        /// <summary>
        /// The materials a row names (mat_unit_id / mat_unit_count, 0 = unused): the client only counts them, so the
        /// server picks, in the account's unit order, those in no team and not held first.
        /// </summary>
        private List<JObject> TakeMaterials(Account account, JObject baseUnit, JToken row, bool mutation)
        {
            var ids = row["mat_unit_id"].ToObject<int[]>();
            var counts = row["mat_unit_count"].ToObject<int[]>();
            var lucks = row["mat_unit_luck"] == null ? null : row["mat_unit_luck"].ToObject<int[]>();
            var taken = new List<JObject>();
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] == 0)
                    continue;
                int needLuck = lucks == null ? 0 : lucks[i];
                var have = account.List("unit_tbl").OfType<JObject>()
                    .Where(u => (int)u["unit_table_index"] == ids[i] && u != baseUnit && !taken.Contains(u))
                    .Where(u => !mutation || (!(bool)u["ishold"] && (int)u["unit_luck_point"] >= needLuck))
                    .OrderBy(u => InTeam(account, u) || (bool)u["ishold"])
                    .Take(counts[i]).ToList();
                if (have.Count < counts[i])
                    throw new ApiError(ErrorMaterial, "not enough materials");
                taken.AddRange(have);
            }
            return taken;
        }

        private static bool InTeam(Account account, JObject unit)
        {
            long oid = (long)unit["unit_oid"];
            return new[] { "deck_tbl", "tower_deck_tbl" }.SelectMany(list => account.List(list).OfType<JObject>())
                .Any(deck => new[] { "leader", "unit1", "unit2", "unit3" }.Any(slot => deck[slot] != null && (long)deck[slot] == oid));
        }

        private JObject Changed(Account account, JObject baseUnit, List<JObject> materials, int status)
        {
            foreach (var m in materials)
                RemoveUnit(account, m);
            var answer = UserTbl(account);
            answer["unit_tbl"] = baseUnit;
            answer["result_unit_tbl"] = new JArray(new[] { UnitResult(baseUnit, status) }.Concat(materials.Select(m => UnitResult(m, Material))));
            return answer;
        }

        private static JObject UnitResult(JObject unit, int status)
        {
            return new JObject { ["unit_oid"] = unit["unit_oid"], ["unit_status"] = status };
        }

        private void Charge(Account account, int price)
        {
            long money = (long)account.User["game_money"];
            if (money < price)
                throw new ApiError(ErrorGold, "not enough gold");
            account.User["game_money"] = money - price;
        }

        private static JObject FindUnit(Account account, long oid)
        {
            return account.List("unit_tbl").OfType<JObject>().FirstOrDefault(u => (long)u["unit_oid"] == oid);
        }

        private static JObject NeedUnit(Account account, long oid)
        {
            var unit = FindUnit(account, oid);
            if (unit == null)
                throw new ApiError(ErrorNoUnit, "no unit " + oid);
            return unit;
        }

        private static JObject NeedCube(Account account, long oid)
        {
            var cube = account.List("cube_tbl").OfType<JObject>().FirstOrDefault(u => (long)u["cube_id"] == oid);
            if (cube == null)
                throw new ApiError(ErrorNoUnit, "no cube " + oid);
            return cube;
        }

        /// <summary>Removes a unit, and takes it out of the teams that held it.</summary>
        private static void RemoveUnit(Account account, JObject unit)
        {
            long oid = (long)unit["unit_oid"];
            foreach (var list in new[] { "deck_tbl", "tower_deck_tbl" })
                foreach (var deck in account.List(list).OfType<JObject>())
                    foreach (var slot in new[] { "leader", "unit1", "unit2", "unit3" })
                        if (deck[slot] != null && (long)deck[slot] == oid)
                            deck[slot] = 0;
            unit.Remove();
        }

        /// <summary>A character the account now has is marked got in its unit book (collection_tbl, unit_state 2 = Get).</summary>
        public void Collect(Account account, int charId)
        {
            var book = account.List("collection_tbl");
            var entry = book.OfType<JObject>().FirstOrDefault(x => (int)x["unit_table_index"] == charId);
            if (entry != null && (int)entry["unit_state"] == 2)
                return;
            if (entry == null)
                book.Add(entry = new JObject { ["unit_table_index"] = charId });
            entry["unit_state"] = 2;
            account.Changed("is_sync_collection");
        }

        private JToken Character(JObject unit)
        {
            return Table("ExportCharacter").First(c => (int)c["char_id"] == (int)unit["unit_table_index"]);
        }

        /// <summary>The ExportUnitGradeCost row of the unit's grade (rows in grade order, clamped as DataManager reads them).</summary>
        private JToken GradeCost(JObject unit)
        {
            var rows = Table("ExportUnitGradeCost");
            return rows[Math.Clamp((int)Character(unit)["grade"] - 1, 0, rows.Count - 1)];
        }

        /// <summary>UserCharacter.GetMaxLevelFinal: 30 + (grade - 1) * 20, and 10 more for SSR.</summary>
        private static int MaxLevel(int grade)
        {
            return 30 + (grade - 1) * 20 + (grade == 4 ? 10 : 0);
        }

        private JToken LevelExp(int grade, int level)
        {
            return Table("ExportUnitLevelExp").FirstOrDefault(x => (int)x["grade"] == grade && (int)x["level"] == level);
        }

        /// <summary>The level of a total experience: the first ExportUnitLevelExp row of the grade whose next_exp is above it.</summary>
        private int LevelOf(int grade, int exp)
        {
            var row = Table("ExportUnitLevelExp").FirstOrDefault(x => (int)x["grade"] == grade && (int)x["next_exp"] > exp);
            return row == null ? MaxLevel(grade) : (int)row["level"];
        }

        private int UnitLevel(JObject unit)
        {
            return LevelOf((int)Character(unit)["grade"], (int)unit["unit_total_exp"]);
        }
    }
}
