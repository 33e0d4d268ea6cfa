/*
 * Singleton store for the state of the current game, held in three replaceable groups: settings
 * chosen before play, network roles and user ids, and the round, turn and feedback records. The
 * properties read from these groups, and the CurrentTurnType setter copies the old turn type into
 * the previous one before it stores the new one. Reset replaces all three groups with fresh
 * instances.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameDataBase : Singleton<GameDataBase>
{
    #region 설정 변수
    [SerializeField]
    private SettingProperties settingProperties = new SettingProperties();  /// <summary> 게임 설정 정보 </summary>
    /// <summary>
    /// Returns the instance that is current at call time; a reference kept from before Reset still
    /// points to the old settings.
    /// </summary>
    public SettingProperties Setting { get { return settingProperties; } }


    [Serializable]
    public class SettingProperties
    {
        // 클라이언트에서 받은 모든 게임데이터 인덱스
        public ObscuredLong gameDataIndex;

        // 게임 플레이모드
        public GamePlayMode selectedPlayMode;
        public SingleModeType singleModeType;

        public ExStageData stageData;

        public List<ApiGameData> gameDataList;
        /// <summary>
        /// One loot list per entry, nested inside an outer list.
        /// </summary>
        public List<List<ApiLootData>> lootDataList;
    }
    #endregion

    #region 네트워크 변수
    [SerializeField]
    private NetworkProperties networkProperties = new NetworkProperties();    /// <summary> 게임 네트워크 정보 </summary>
    public NetworkProperties Network { get { return networkProperties; } }

    /// <summary>
    /// 네트워크 데이터
    /// </summary>
    [Serializable]
    public class NetworkProperties
    {
        /// <summary>
        /// False by default, so fresh network data after Reset reports a guest.
        /// </summary>
        public bool host;
        public bool skipTurn;                   // 상대방의 턴이 진행 중 -> 자신의 턴 시작되는 것 방지
        public bool skipMyTurn;                 // 자신의 턴이 진행 중 -> 턴카드 선택 전 결투장에서 이탈하는 것 방지
        public long hostUserOid;
        public long myUserOid;
        public bool checkMyTurnElapsedTime;
    }
    #endregion

    #region 기록 변수
    [SerializeField]
    private RecordProperties recordProperties = new RecordProperties();     /// <summary> 게임 기록 정보 </summary>
    public RecordProperties Record { get { return recordProperties; } }

    /// <summary>
    /// 게임 기록 데이터
    /// </summary>
    [Serializable]
    public class RecordProperties
    {
        /// <summary> 현재 라운드 </summary>
       public ObscuredInt currentRound = 1;
        /// <summary>
        /// Compared for equality by IsFinalRound, which is false once currentRound moves past it.
        /// </summary>
        public ObscuredInt finalRound = 1;

        /// <summary> 현재 턴 </summary>
        public ObscuredInt currentTurn;
        public ObscuredInt currentTurnInRound;

        public GameTurnType currentTurnType;
        /// <summary>
        /// Written only through the CurrentTurnType setter in this class.
        /// </summary>
        public GameTurnType previousTurnType;

        public ObscuredInt normalCardCount;
        public ObscuredInt specialCardCount;
        public ObscuredInt reviveCount;

        public ObscuredInt killCount;                   // 적이 죽인 전체 수
        public float playTime;
        public float clearTime;
        public float myTurnElapsedTime;                 // 지휘 카드 선택 후 경과 시간
        public ExPosition currentExportPositionData;    // 현재 EXPORT 위치
        /// <summary>
        /// Starts empty and is rebuilt on each Reset.
        /// </summary>
        public List<Vector3> deadPositionList = new List<Vector3>();          // 현재 죽은 아군말 위치 리스트
        public ApiFeedback feedback = new ApiFeedback();                    // 웹서버로 전송할 기록 데이터
    }
    #endregion

    #region 게임 데이터베이스 핸들링
    public bool IsFirstRound
    {
        get
        {
            return Record.currentRound == 1;
        }
    }

    public bool IsFinalRound
    {
        get
        {
            // Exact match only; with finalRound 3, round 3 is final and round 4 is not.
            return Record.currentRound == Record.finalRound;
        }
    }

    public GameTurnType PreviousTurnType
    {
        get
        {
            return Record.previousTurnType;
        }
        set
        {
            Record.previousTurnType = value;
        }
    }

    public GameTurnType CurrentTurnType
    {
        get
        {
            return Record.currentTurnType;
        }
        set
        {
            // The old value must be copied before it is overwritten; setting the same type twice
            // leaves previous equal to current.
            PreviousTurnType = Record.currentTurnType;
            Record.currentTurnType = value;
        }
    }

    public bool IsUserTurn
    {
        get
        {
            return CurrentTurnType == GameTurnType.User;
        }
    }

    public bool IsMobTurn
    {
        get
        {
            return CurrentTurnType == GameTurnType.Mob;
        }
    }

    public bool IsSinglePlay
    {
        get
        {
            return Setting.selectedPlayMode == GamePlayMode.SingleMode;
        }
    }

    public bool IsMultiPlay
    {
        get
        {
            return Setting.selectedPlayMode == GamePlayMode.MultiMode;
        }
    }

    public bool IsMultiBattlePlay
    {
        get
        {
            return Setting.selectedPlayMode == GamePlayMode.MultiBattleMode;
        }
    }

    public bool IsOutCellPlay
    {
        get
        {
            // singleModeType counts only in single mode, so OutCell in multi mode gives false.
            return IsSinglePlay && Setting.singleModeType == SingleModeType.OutCell;
        }
    }
    #endregion

    #region 네트워크 데이터베이스 핸들링
    public bool IsHost
    {
        get
        {
            return Network.host;
        }
    }

    public bool IsGuest
    {
        get { return !Network.host; }
    }

    public long HostUserOid
    {
        get
        {
            return Network.hostUserOid;
        }
    }

    public long MyUserOid
    {
        get
        {
            return Network.myUserOid;
        }
    }
    #endregion

    #region 그 외
    /// <summary>
    /// Builds new groups rather than clearing the old ones, so values such as currentRound return
    /// to their initial values, including 1.
    /// </summary>
    public void Reset()
    {
        settingProperties = new SettingProperties();
        networkProperties = new NetworkProperties();
        recordProperties = new RecordProperties();
    }
    #endregion
}
