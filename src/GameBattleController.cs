/*
 * Tracks a two-player battle: rounds and bomb counts for the local player (index 0) and the
 * opponent (index 1), the weighted tables that pick a bomb effect, and the boss HP gauges. Awake
 * builds the effect tables and the position shuffles, and Start seeds both players' rounds from
 * the saved record. The bomb methods keep the local count between 0 and 3, report it to the server
 * and update the gauges. ProcessItem spends the local bombs: it picks an effect by round gap and
 * bomb count, shows it, then applies it to EntityManager.UserUnitList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using FrigLib;

[RequireComponent(typeof(GameManager))]
public class GameBattleController : MonoBehaviour
{
    /// <summary>
    /// Per-player battle state; only the round and item fields are written in this class, and the
    /// rest are left for other code to fill in.
    /// </summary>
    [System.Serializable]
    public class GameBattleData
    {
        public bool clear;
        public float clearTime;

        public int finalRound;
        public int currentRound;

        public int maxMobCount;
        public int deadMobCount;

        public float progress;
        
        public int itemCount;

        public int bossHP;
        public int maxHP;
    }

    /// <summary>
    /// Shared by both player types and set by the latest ShowBossHP call, so SetBossHP divides by
    /// whichever boss max was shown last.
    /// </summary>
    private int maxHP;

    private GameManager gm;
    private UIGame uiGame;

    /// <summary>
    /// Always holds exactly two entries: index 0 is the local player and index 1 the opponent,
    /// matching GetIndex.
    /// </summary>
    public List<GameBattleData> battleDataList = new List<GameBattleData>() {new GameBattleData(), new GameBattleData()};

    public int MyItemCount        { get { return battleDataList[0].itemCount; } set { battleDataList[0].itemCount = value; } }
    public int AnotherPlayerItemCount { get { return battleDataList[1].itemCount; } set { battleDataList[1].itemCount = value; } }
    
    [SerializeField]
    private RandomSelect<ShuffleData> randomSelect = new RandomSelect<ShuffleData>();

    [System.Serializable]
    public class ShuffleData
    {
        /// <summary>
        /// Entry i is the index of the old position that unit i moves to during a shuffle.
        /// </summary>
        public int[] positionNo = new int[4];
        
        public ShuffleData(int first, int second, int third, int fourth)
        {
            positionNo[0] = first;
            positionNo[1] = second;
            positionNo[2] = third;
            positionNo[3] = fourth;
        }
    }

    /// <summary>
    /// Keyed by superiority id from the effect info data; several info rows with the same id share
    /// one entry.
    /// </summary>
    private Dictionary<int, RandomGameBattleEffect> randomGameBattleEffectList = new Dictionary<int, RandomGameBattleEffect>();

    /// <summary>
    /// Holds three weighted selectors, one for each bomb count from 1 to 3.
    /// </summary>
    public class RandomGameBattleEffect
    {
        private List<RandomSelect<ExGameBattleEffectData>> gameBattleEffectRandomSelectList = new List<RandomSelect<ExGameBattleEffectData>>()
        {
            new RandomSelect<ExGameBattleEffectData>(),
            new RandomSelect<ExGameBattleEffectData>(),
            new RandomSelect<ExGameBattleEffectData>()
        };

        /// <summary>
        /// Each info row adds its effect to all three selectors, using prob[i] as its weight in
        /// selector i, so the chance of an effect can differ by bomb count.
        /// </summary>
        public void Add(ExGameBattleEffectInfoData data)
        {
            var effectData = DataManager.Instance.GetGameBattleEffectDataById(data.effectId);
            for (int i = 0; i < 3; ++i)
            {
                gameBattleEffectRandomSelectList[i].Add(data.prob[i], effectData);
            }
        }

        public ExGameBattleEffectData GetId(int itemCount)
        {
            // A count of 1 uses selector 0 and a count of 3 uses selector 2; the count must be
            // between 1 and 3, which the cap in AddMyBomb and the early exit in ProcessItem keep.
            var index = itemCount - 1;
            return gameBattleEffectRandomSelectList[index].GetItem();
        }
    }

    public enum PlayerType {
        ME,
        ANOTHER,
    }

    private void Awake()
    {   
        gm     = GetComponent<GameManager>();
        uiGame = GetComponent<UIGame>();

        var shuffleData = new ShuffleData[]
        {
            new ShuffleData(0,2,3,1),
            new ShuffleData(0,3,1,2),
            new ShuffleData(0,3,2,1),
            new ShuffleData(1,0,2,3),
            new ShuffleData(1,0,3,2),
            new ShuffleData(1,2,0,3),
            new ShuffleData(1,2,3,0),
            new ShuffleData(1,3,0,2),
            new ShuffleData(1,3,2,0),
            new ShuffleData(2,0,1,3),
            new ShuffleData(2,0,3,1),
            new ShuffleData(2,1,0,3),
            new ShuffleData(2,1,3,0),
            new ShuffleData(2,3,0,1),
            new ShuffleData(2,3,1,0),
            new ShuffleData(3,0,1,2),
            new ShuffleData(3,0,2,1),
            new ShuffleData(3,1,0,2),
            new ShuffleData(3,1,2,0),
            new ShuffleData(3,2,0,1),
            new ShuffleData(3,2,1,0),
        };

        // All 21 shuffles get the same weight of 10.
        for (int i = 0; i < shuffleData.Length; ++i)
        {
            randomSelect.Add(10, shuffleData[i]);
        }

        var dm = DataManager.Instance;

        var superiorityList = dm.GetGameBattleEffectInfoDataList();
        for (int i = 0; i < superiorityList.Count; ++i)
        {
            var superiority = superiorityList[i];

            // Creates the entry on the first row with a new id; later rows with that id only add
            // more weighted effects to it.
            if (randomGameBattleEffectList.ContainsKey(superiority.id) == false)
            {
                randomGameBattleEffectList.Add(superiority.id, new RandomGameBattleEffect());
            }

            randomGameBattleEffectList[superiority.id].Add(superiority);
        }
    }

    private void Start()
    {
        // Both players start at round 1 with the same final round taken from the saved record.
        for (int i = 0; i < battleDataList.Count; ++i)
        {
            battleDataList[i].finalRound   = (int)GameDataBase.Instance.Record.finalRound;
            battleDataList[i].currentRound = 1;
        }
    }

    public GameBattleData GetGameBattleData(int index)
    {
        return battleDataList[index];
    } 
    
    public void AddMyBomb()
    {
        // At the cap of 3 the method returns at once, so neither the server nor the UI hears about
        // the extra bomb.
        if (battleDataList[0].itemCount >= 3)
        {
            battleDataList[0].itemCount = 3;
            return;
        }

        ++battleDataList[0].itemCount;
        // The server is sent the new count, not a delta.
        StartCoroutine(GameSocketManager.Instance.CallBattleBombCount(battleDataList[0].itemCount));

        string msg = DataManager.Instance.GetGameText("text_received_bomb");
        uiGame.GetBattleText().ShowText(msg, new Color32(255, 048, 000, 255));
        
        var gauge = uiGame.GetBattleIndicator().GetMyBattleGauge();
        gauge.AddBomb(true);
    }

    public void RemoveMyBomb()
    {
        // At zero nothing is sent or shown, and the count is never pushed below 0.
        if (battleDataList[0].itemCount <= 0)
        {
            battleDataList[0].itemCount = 0;
            return;
        }
        
        --battleDataList[0].itemCount;
        StartCoroutine(GameSocketManager.Instance.CallBattleBombCount(battleDataList[0].itemCount));

        string msg = DataManager.Instance.GetGameText("text_removed_bomb");
        uiGame.GetBattleText().ShowText(msg, new Color32(255, 222, 000, 255));
        
        var gauge = uiGame.GetBattleIndicator().GetMyBattleGauge();
        gauge.RemoveBomb(true);
    }

    public void AddAnotherUserBomb()
    {         
        if (battleDataList[1].itemCount >= 3)
        {
            battleDataList[1].itemCount = 3;
            return;
        }
        
        // Unlike AddMyBomb, nothing goes to the server here; only the local view of the opponent
        // changes.
        ++battleDataList[1].itemCount;

        string msg = DataManager.Instance.GetGameText("text_sent_bomb");
        uiGame.GetBattleText().ShowText(msg, new Color32(000, 199, 255, 255));
        
        var gauge = uiGame.GetBattleIndicator().GetAnotherBattleGauge();
        gauge.AddBomb(false);
    }

    public void SetAnotherUserBombCount(int value)
    {
        // Takes the value as given, with no cap, and redraws the opponent gauge from it.
        battleDataList[1].itemCount = value;
        
        var gauge = uiGame.GetBattleIndicator().GetAnotherBattleGauge();
        gauge.SetBombCount(battleDataList[1].itemCount, false);
    }

    public void ClearBombCount()
    {
        battleDataList[1].itemCount = 0;
        var gauge = uiGame.GetBattleIndicator().GetAnotherBattleGauge();
        gauge.ExplosionBomb();
    }

    public IEnumerator ProcessItem()
    {
        // With no bombs the coroutine ends at once and nothing is spent.
        if (battleDataList[0].itemCount <= 0)
            yield break;

        UIGame uiGame      = GetComponent<UIGame>();
        var superiorityId = GetSuperiorityId();
        // The effect is picked with the current count before the count is reset on the next line.
        var data          = randomGameBattleEffectList[superiorityId].GetId(battleDataList[0].itemCount);
        battleDataList[0].itemCount = 0;
        
        var battleGuage = uiGame.GetBattleIndicator().GetMyBattleGauge();
        battleGuage.ExplosionBomb();
        
        // The second argument, true, goes with the zeroed count once the bombs are spent.
        StartCoroutine(GameSocketManager.Instance.CallBattleBombCount(battleDataList[0].itemCount, true));
        
        // Waits for the effect popup to finish before any effect is applied; the type minus one is
        // passed as the UI index.
        yield return StartCoroutine(uiGame.ShowUIBattleBombEffect(data.name, data.description, (int)data.type - 1));
        
        // 적 체력 감소 아이템
        if (data.type == GameBattleItemType.HP)
        {
            // Cuts HP by a percentage, truncated: with UserHP 200 and value 25, 200 * 25 * 0.01 =
            // 50 is taken, leaving 150.
            Unit.UserHP -= (int)(Unit.UserHP *data.value*0.01f) ;

            var unitList = EntityManager.UserUnitList;
            for (int i = 0; i < unitList.Count; ++i)
            {
                var unit = unitList[i];
                unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_HP_DOWN);
            }
        }
            
        // 적 SP 감소 아이템
        if (data.type == GameBattleItemType.SP)
        {
            var unitList = EntityManager.UserUnitList;
            for (int i = 0; i < unitList.Count; ++i)
            {
                var unit = unitList[i];
                // The cut is per unit, from each unit's own SP, and each change is broadcast so
                // listeners can update.
                unit.User.SP = unit.User.SP - (int)(unit.User.SP * data.value * 0.01f);
                unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SP_DOWN);

                BroadcastSystem.Execute<IUserStatusEventHandler>(null, (x, y) =>
                {
                    x.OnChangeSP(unit, unit.User.SP);
                });
            }
        }

        // 적 캐릭터 섞기.
        if (data.type == GameBattleItemType.SHUFFLE)
        {
            var shuffleData = randomSelect.GetItem();
            var unitList    = EntityManager.UserUnitList;

            // All positions are read before any unit moves, so a move never reads a position that
            // was already overwritten.
            var positions = new Vector3[unitList.Count];
            for (int i = 0; i < unitList.Count; ++i)
            {
                var unit = unitList[i];
                positions[i] = unit.CenterPosition;
            }

            // Needs at most four units, and each index in the chosen shuffle must be below the
            // unit count. With shuffle (1,0,3,2), unit 0 takes unit 1's old spot and unit 1 takes
            // unit 0's.
            for (int i = 0; i < unitList.Count; ++i)
            {
                var unit = unitList[i];
                var targetUnitNumber = shuffleData.positionNo[i];
                unit.CenterPosition  = positions[targetUnitNumber];

                unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_CHANGE);
            }
        }
        
        // 적 캐릭터 역회전
        if (data.type == GameBattleItemType.REVERSAL)
        {
            // Unlike the other effects, the Reverse buff goes only to EntityManager.AttackUnit,
            // and listeners are then told to reverse controls.
            GameBuff.Create(GameStatusEffectType.Reverse,0,0, null, EntityManager.AttackUnit, null, 1, false, true);
            BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) =>
            {
                x.OnReserveControll();
            });
        }

        // 적 캐릭터 닭으로 변경
        if (data.type == GameBattleItemType.CHICKEN)
        {
            var unitList    = EntityManager.UserUnitList;
            for (int i = 0; i < unitList.Count; ++i)
            {
                var unit = unitList[i];
                GameBuff.Create(GameStatusEffectType.Chicken, 0, 0, null, unit, null, 1, false, true);
            }
        }

        // 화면 먹물
        if (data.type == GameBattleItemType.INK)
        {
            BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) =>
           {
               x.OnInk();
           });
        }

        yield return new WaitForSeconds(0.5f);
    }

    public void ShowArrowYou()
    {
        uiGame.GetBattleIndicator().ShowArrowYou(GameDataBase.Instance.IsHost);
    }

    public void ShowBossHP(PlayerType type, int hp)
    {
        // Both player types share the one maxHP field, so the latest call decides the ratio
        // SetBossHP uses for either gauge.
        UIBattleGuage gauge = (int)type == (int)PlayerType.ME ? uiGame.GetBattleIndicator().GetMyBattleGauge() : uiGame.GetBattleIndicator().GetAnotherBattleGauge();
        maxHP = hp;
        gauge.ShowBossGauge();

        if ((int)type == (int)PlayerType.ME)
        {
            // Only the local player's final round entry is reported to the server.
            StartCoroutine(GameSocketManager.Instance.CallBattleEnterFinalRound(hp));
        }
    }

    public void SetBossHP(PlayerType type, int hp)
    {
        UIBattleGuage gauge = (int)type == (int)PlayerType.ME ? uiGame.GetBattleIndicator().GetMyBattleGauge() : uiGame.GetBattleIndicator().GetAnotherBattleGauge();
        // Relies on ShowBossHP having set maxHP; for example, hp 300 with maxHP 1200 gives 0.25.
        float per = (float)hp / maxHP;
        gauge.SetBossGauge(per);

        if ((int)type == (int)PlayerType.ME)
        {
            StartCoroutine(GameSocketManager.Instance.CallBattleBossHP(hp));
        }
    }
    
    public int GetIndex(PlayerType type)
    {
        return ((int)type == (int)PlayerType.ME) ? 0 : 1;
    }
    
    public int GetSuperiorityId()
    {
        // Positive when the local player is ahead: rounds 5 and 3 give a gap of 2, which GameUtil
        // maps to a key of randomGameBattleEffectList.
        var gap = battleDataList[0].currentRound - battleDataList[1].currentRound;
        var ret = GameUtil.GetSuperiorityId(gap);
        return ret;
    }

    public int GetRoundGap()
    {
        var gap = battleDataList[0].currentRound - battleDataList[1].currentRound;
        return gap;
    }
}
