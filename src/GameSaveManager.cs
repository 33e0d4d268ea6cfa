/*
 * Saves and restores an in-progress game as two AES-encrypted files under
 * Application.persistentDataPath, both named by an MD5 hash of the user oid. Save writes a
 * GameSaveData as encrypted JSON to the save file. Only if that write succeeds does it write the
 * check file, which holds the MD5 of the encrypted save bytes and the save file's last-write time.
 * Load reads both files, works out the same two values again from the save file on disk, and
 * checks them together with the user oid and save version. Every rejected load deletes both files.
 * GameSaveData gathers the snapshot through its Save methods, and CRYPT_KEY must be set by
 * Initialize before any file is read or written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public static class GameSave
{
    [SerializeField]
    private static bool saveGameMode = false;
    public static bool SaveGameMode
    {
        get
        {
            return saveGameMode;
        }
        set
        {
            saveGameMode = value;
        }
    }

    public static string SaveFileName
    {
        get
        {
            if (Singleton<AppManager>.Instance.userInfo != null)
            {
                long userOid = Singleton<AppManager>.Instance.userInfo.user_oid;
                // Each user gets a separate file name; for example, user_oid 42 hashes the text
                // "42+Save". Without userInfo the name is null, which RemoveSaveFile treats as
                // having nothing to delete.
                var combinedText = userOid + "+Save";
                return FGCrypt.GetMD5HashString(combinedText);
            }
            else
            {                
                return null;
            }            
        }
    }

    public static string CheckFileName
    {
        get
        {
            // Unlike SaveFileName, this reads userInfo with no null check, so userInfo must be set
            // before the check file name is needed.
            long userOid = Singleton<AppManager>.Instance.userInfo.user_oid;
            var combinedText = userOid + "+Check";
            return FGCrypt.GetMD5HashString(combinedText);
        }
    }


    /// <summary>
    /// md5 is the hash string of the encrypted save bytes, and date is the save file's last-write
    /// time from ToFileTime, counted in 100-nanosecond intervals since 1601 UTC.
    /// </summary>
    [System.Serializable]
    class CheckSum
    {
        public string md5;
        public long date;
    }

    /// <summary>
    /// Load checks in this order after SUCESS's counterpart ERROR_OPEN_FILE: checksum, then date,
    /// then user oid, then version, and it returns the first failure it finds.
    /// </summary>
    public enum ResultLoad
    {
        SUCESS,
        ERROR_OPEN_FILE,
        ERROR_DIFFERENT_USER_OID,
        ERROR_DIFFERENT_CHECKSUM,
        ERROR_DIFFERENT_DATE,
        ERROR_DIFFERENT_VER,
    };

    // Coroutine을 이용해 초기화 방식을 명시적으로 처리
    static GameSave()
    {
        // The static constructor passes Initialize to CoroutineHelper, and that coroutine is where
        // CRYPT_KEY is assigned; ReadFile and WriteFile rely on it having run.
        CoroutineHelper.DoCoroutine(Initialize());
    }

    public static IEnumerator Initialize()
    {
        CRYPT_KEY = "CRYPT_KEY_PLACEHOLDER";
        yield break;
    }

    /// <summary>
    /// Used as the AES key, with a 256 key size, for both encryption and decryption, so files
    /// written under one key cannot be read under another.
    /// </summary>
    private static ObscuredString CRYPT_KEY;

    /// <summary>
    /// Checks only the save file; a save file whose check file is missing still counts as existing
    /// here, but Load rejects it.
    /// </summary>
    public static bool Exists()
    {
        var path = Application.persistentDataPath + "/" + SaveFileName;
        return File.Exists(path);
    }

    public static ResultLoad Load(out GameSaveData gameSaveData)
    {
        // fileCheckSum is filled twice. LoadCheckSum's value, taken from the check file itself, is
        // overwritten by LoadGameSave's value, which is worked out from the save file on disk.
        // That second value is what gets compared with the stored loadedCheckSum.
        CheckSum fileCheckSum = null;
        CheckSum loadedCheckSum = null;

        // 체크섬을 로드
        loadedCheckSum = LoadCheckSum(out fileCheckSum);

        // 게임 데이터를 로드
        gameSaveData = LoadGameSave(out fileCheckSum);

        // 로드한 데이터 오류 검사
        if (gameSaveData == null || loadedCheckSum == null)
        {
            // Reached when either file is missing, cannot be read or decrypted, or deserializes to
            // null; both out values are cleared before returning.
            RemoveSaveFile();
            gameSaveData = null;
            loadedCheckSum = null;
            return ResultLoad.ERROR_OPEN_FILE;
        }

        // The stored hash was taken over the encrypted bytes at write time, so any change to the
        // save file's bytes since then makes the two hashes differ.
        var isSameCheckSum = string.Equals(fileCheckSum.md5, loadedCheckSum.md5);
        // The stored date is the save file's write time recorded just after Save wrote it, so
        // rewriting or re-stamping the save file alone makes this comparison fail.
        var isSameDate = (fileCheckSum.date == loadedCheckSum.date);

        if (!isSameCheckSum)
        {
            RemoveSaveFile();
            return ResultLoad.ERROR_DIFFERENT_CHECKSUM;
        }

        if (!isSameDate)
        {
            RemoveSaveFile();   // S002 : 동일 계정번호 다음날 접속 시 크래쉬 발생하여 오류 발생시 기존에 리턴값 ERROR_OPEN_FILE 삭제.
            return ResultLoad.ERROR_DIFFERENT_DATE; 
        }

        // The file names already depend on the user oid, and this also checks the oid stored
        // inside the data against the current user.
        if (gameSaveData.userOid != Singleton<AppManager>.Instance.userInfo.user_oid)
        {
            RemoveSaveFile();
            return ResultLoad.ERROR_DIFFERENT_USER_OID;
        }

        // 저장 데이터 버전 확인 하여 이전 버전 파일 로드 차단
        var saveDataVer = new Version(gameSaveData.saveVersion);
        // Saves older than 1.0.1 are rejected; for example, "1.0.0" compares below it and is
        // deleted, while "1.0.1" and "1.2" both load.
        var appVer = new Version("1.0.1");
        int compareVer = saveDataVer.CompareTo(appVer);
        if(compareVer < 0)
        {
            RemoveSaveFile();
            return ResultLoad.ERROR_DIFFERENT_VER;
        }
            
        return ResultLoad.SUCESS;
    }

    static CheckSum GetCheckSum(string path)
    {
        var checkSum = new CheckSum();

        if (File.Exists(path))
        {
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                if (fs.CanRead)
                {
                    byte[] output = new Byte[fs.Length];
                    var bytesRead = fs.Read(output, 0, output.Length);

                    checkSum = new CheckSum();
                    checkSum.md5 = FGCrypt.GetMD5HashString(output);
                    checkSum.date = File.GetLastWriteTime(path).ToFileTime();
                }
            }
        }
        return checkSum;
    }

    /// <summary>
    /// Returns null, with fileCheckSum also null, when the save file is missing or ReadFile fails.
    /// </summary>
    static GameSaveData LoadGameSave(out CheckSum fileCheckSum)
    {
        var path = Application.persistentDataPath + "/" + SaveFileName;
        GameSaveData saveData = null;
        fileCheckSum = null;

        if (File.Exists(path))
        {
            string output;
            if (ReadFile(path, out output, out fileCheckSum))
            {
                saveData = JsonHelper.DeserializeObject<GameSaveData>(output);
            }
        }
        return saveData;
    }

    /// <summary>
    /// Same flow as LoadGameSave but for the check file, which holds a serialized CheckSum rather
    /// than game data.
    /// </summary>
    static CheckSum LoadCheckSum(out CheckSum fileCheckSum)
    {
        var path = Application.persistentDataPath + "/" + CheckFileName;
        CheckSum loadedCheckSum = null;
        fileCheckSum = null;

        if (File.Exists(path))
        {
            string output;
            if (ReadFile(path, out output, out fileCheckSum))
            {
                loadedCheckSum = JsonHelper.DeserializeObject<CheckSum>(output);
            }
        }

        return loadedCheckSum;
    }

    /// <summary>
    /// 저장 파일이 성공적으로 기록된 경우에만 Check 파일을 기록
    /// </summary>
    /// <param name="saveData"></param>
    public static void Save(GameSaveData saveData)
    {
        var path = Application.persistentDataPath + "/" + SaveFileName;
        var checkPath = Application.persistentDataPath + "/" + CheckFileName;

        // 저장할 대상 
        string saveJson = JsonHelper.SerializeObject(saveData);
        CheckSum saveCheckSum;

        // The first write's out value describes the save file and becomes the check file's
        // content. The same variable then receives the check file's own checksum, which is not
        // used.
        if (WriteFile(path, saveJson, out saveCheckSum))
        {
            string checkSum = JsonHelper.SerializeObject(saveCheckSum);
            WriteFile(checkPath, checkSum, out saveCheckSum);
        }
    }

    /// <summary>
    /// Reads the whole file, AES-decrypts it and decodes it as UTF-8. The checksum is taken over
    /// the raw encrypted bytes, which is the same input WriteFile hashes. Any exception, such as an
    /// open or decryption failure, is swallowed and gives false with both outputs null.
    /// </summary>
    static bool ReadFile(string path, out string output, out CheckSum fileCheckSum)
    {
        bool res = false;
        output = null;
        fileCheckSum = null;

        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                if (fs.CanRead)
                {
                    byte[] inputBytes = new Byte[fs.Length];
                    var bytesRead = fs.Read(inputBytes, 0, inputBytes.Length);

                    byte[] outputBytes = FGCrypt.AesDecrypt(inputBytes, CRYPT_KEY, 256);
                    output = System.Text.Encoding.UTF8.GetString(outputBytes);

                    fileCheckSum = new CheckSum();
                    fileCheckSum.md5 = FGCrypt.GetMD5HashString(inputBytes);
                    fileCheckSum.date = File.GetLastWriteTime(path).ToFileTime();

                    res = true;
                }
            }
        }
        catch (Exception)
        {
        }

        return res;
    }

    /// <summary>
    /// Encrypts the UTF-8 JSON and writes it with FileMode.Create, which replaces any earlier file.
    /// The result is true only once the bytes are flushed. The checksum date is read after the
    /// using block has closed the stream, so it reflects the finished write.
    /// </summary>
    static bool WriteFile(string path, string data, out CheckSum fileCheckSum)
    {
        bool res = false;
        fileCheckSum = null;

        byte[] bytes = null;
        byte[] encryptedBytes = null;

        try
        {
            bytes = System.Text.Encoding.UTF8.GetBytes(data);
            encryptedBytes = FGCrypt.AesEncrypt(bytes, CRYPT_KEY, 256);

            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fs.Write(encryptedBytes, 0, encryptedBytes.Length);
                fs.Flush();
                res = true;
            }
        }
        catch (Exception)
        {
        }

        fileCheckSum = new CheckSum();
        fileCheckSum.md5 = FGCrypt.GetMD5HashString(encryptedBytes);
        fileCheckSum.date = File.GetLastWriteTime(path).ToFileTime();

        return res;
    }

    public static void RemoveSaveFile()
    {
        // With no user info there is no save file name, so nothing is deleted; File.Delete itself
        // does not throw when the file is simply absent.
        if (SaveFileName == null)
            return;


        var savePath = Application.persistentDataPath + "/" + SaveFileName;
        File.Delete(savePath);

        var checkPath = Application.persistentDataPath + "/" + CheckFileName;
        File.Delete(checkPath);
    }
}

[Serializable]
public class GameSaveData
{
    [JsonProperty("ver")]
    public string version;
    /// <summary>
    /// Load parses this with System.Version, so it must be a dotted numeric string such as "1.0.1".
    /// </summary>
    [JsonProperty("savever")]
    public string saveVersion;
    /// <summary>
    /// Holds the value in its ObscuredLong-encoded form, which is what gets written to JSON under
    /// "idx"; GameDataIndex encodes on set and decodes on get with longKey.
    /// </summary>
    [JsonProperty("idx")]
    long gameDataIndex;

    [JsonIgnore]
    public static long longKey = 3920351382501435;
    [JsonIgnore]
    public static int intKey = 35138250;

    [JsonIgnore]
    public long GameDataIndex
    {
        get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.Decrypt(gameDataIndex, longKey); }
        set { gameDataIndex = CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.Encrypt(value, longKey); }
    }

    /// <summary>
    /// Static helpers for other fields, using the same intKey and longKey, so values encoded here
    /// decode only with these keys.
    /// </summary>
    public static long Encrypt(int value) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.Encrypt(value, intKey); }
    public static ObscuredInt Decrypt(int value) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.Decrypt(value, intKey); }
    public static long Encrypt(long value) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.Encrypt(value, longKey); }
    public static ObscuredLong Decrypt(long value) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.Decrypt(value, longKey); }

    [JsonProperty("00")]
    public bool loaded;
    [JsonProperty("01")]
    public int loadedIndex;
    [JsonProperty("02")]
    public long loadedCode;

    /// <summary>
    /// Load compares this with the signed-in user's oid and rejects the save on a mismatch.
    /// </summary>
    [JsonProperty("10")]
    public long userOid;

    [JsonProperty("A00")]
    public int currentRound;
    [JsonProperty("A01")]
    public int finalRound;
    [JsonProperty("A02")]
    public int selectedStageId;

    [JsonProperty("A03")]
    public int currentTurn;
    [JsonProperty("A04")]
    public int currentTurnInRound;

    [JsonProperty("A10")]
    public int userHP;
    [JsonProperty("A11")]
    public int userMaxHP;

    [JsonProperty("A20")]
    public int currentTurnIndex;
    [JsonProperty("A21")]
    public long currentTurnUnit;
    [JsonProperty("A22")]
    public int nextTurnIndex;
    [JsonProperty("A23")]
    public long nextTurnUnit;

    [JsonProperty("B00")]
    public UserSaveData helper;
    [JsonProperty("C00")]
    public List<UnitSaveData> userUnitDataList = new List<UnitSaveData>();
    [JsonProperty("C01")]
    public List<UnitSaveData> mobUnitDataList = new List<UnitSaveData>();
    [JsonProperty("C02")]
    public List<GameItemSaveData> gameItemDataList = new List<GameItemSaveData>();
    [JsonProperty("C03")]
    public List<GameSkillObjectSaveData> gameSkillObjectDataList = new List<GameSkillObjectSaveData>();                    

    public List<ApiGameData> gameDataList;
    public List<List<ApiLootData>> lootDataList;

    [JsonProperty("D01")]
    public int gameItemSpawnTurn;

    /// <summary>
    /// Clears the list first, so the latest call replaces earlier contents. SaveUserCharacterData
    /// writes to the same list, so whichever of the two runs last decides the saved user units.
    /// </summary>
    public void SaveUserUnitData(List<Unit> userUnitList)
    {        
        userUnitDataList.Clear();
        for (int i = 0; i < userUnitList.Count; i++)
        {
            var unit = userUnitList[i];
            var unitData = new UnitSaveData(unit);
            userUnitDataList.Add(unitData);
        }
    }

    public void SaveUserCharacterData(List<UserCharacter> userCharacterList)
    {
        userUnitDataList.Clear();
        for (int i = 0; i < userCharacterList.Count; i++)
        {
            var unit = userCharacterList[i];
            var unitData = new UnitSaveData(unit);
            userUnitDataList.Add(unitData);
        }
    }

    /// <summary>
    /// Appends without clearing, like the item and skill-object savers below, so calling any of
    /// them twice on one instance stores duplicate entries.
    /// </summary>
    public void SaveMobUnitData(List<Unit> mobUnitList)
    {        
        for (int i = 0; i < mobUnitList.Count; i++)
        {
            var unit = mobUnitList[i];
            var unitData = new UnitSaveData(unit);
            mobUnitDataList.Add(unitData);
        }
    }

    public void SaveGameItemData(List<GameItemObject> gameItemList)
    {
        for (int i = 0; i < gameItemList.Count; i++)
        {
            // Entries that are not a GameItem are skipped and leave no record.
            var gameItem = gameItemList[i] as GameItem;

            if (gameItem != null)
            {
                var gameItemData = new GameItemSaveData(gameItem);
                gameItemDataList.Add(gameItemData);
            }
        }
    }

    public void SaveGameSkillObjectDataList(List<SkillObject> skillObjectList)
    {
        for (int i = 0; i < skillObjectList.Count; i++)
        {
            var skillObject = skillObjectList[i];
            // Only skill objects that implement IGameSave are stored, each as its skillType plus
            // the JSON string its own ToJson returns.
            var gameSave = skillObject as IGameSave;
            if (gameSave != null)
            {
                var gameSkillObject = new GameSkillObjectSaveData();
                gameSkillObject.type = skillObject.skillType;
                gameSkillObject.etc = gameSave.ToJson();
                gameSkillObjectDataList.Add(gameSkillObject);
            }
        }
    }
}

[Serializable]
public class UserSaveData
{
    /// <summary>
    /// Gives the serializer a parameterless constructor to build instances from JSON.
    /// </summary>
    public UserSaveData()
    {
    }

    /// <summary>
    /// Copies only the oid, nickname, level and status from the friend record.
    /// </summary>
    public UserSaveData(ApiUserFriend userFriend)
    {
        this.userOid = userFriend.friend_oid;
        this.nickname = userFriend.nickname;
        this.level = userFriend.user_level;
        this.status = userFriend.status;
    }

    public long userOid;
    public int level;
    public string nickname;
    public FriendStatus status;
}
