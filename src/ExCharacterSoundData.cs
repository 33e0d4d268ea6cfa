/*
 * Json.NET model of a character's sound names: one single shoot sound plus an array of names for
 * each situation. Two helpers each pick a random non-empty entry, one from the basic array and one
 * from the upgrade array. Both return null when nothing usable is present.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class ExCharacterSoundData {
    [JsonProperty("id")]
    public int id;
    [JsonProperty("snd_shoot")]          public string soundShoot;             //발사
    [JsonProperty("snd_sk_act")]          public string[] soundActive;            //게임 액티브
    [JsonProperty("snd_sk_ult")]          public string[] soundUltimate;          //게임 궁
    [JsonProperty("snd_vtr")]          public string[] soundVictory;           //승리
    [JsonProperty("snd_shot")]          public string[] soundShot;              //화면 뿜뿜
    [JsonProperty("snd_dft")]          public string[] soundDefeat;            //위험
    [JsonProperty("snd_rdy")]             public string[] soundReady;             //레디
    [JsonProperty("snd_boss")]          public string[] soundBoss;              //보스
    [JsonProperty("snd_mvp")]          public string[] soundMVP;               //승리
    [JsonProperty("snd_bsc")]          public string[] soundBasic;             //기본보이스
    [JsonProperty("snd_ugr")]          public string[] soundUpgrade;           //승급

    public ExCharacterSoundData()
    {

    }

    /// <summary>
    /// Copies the non-empty names into a fresh list, then picks one with
    /// UnityEngine.Random.Range(int,int), whose upper bound is exclusive. For {"a", "", "b"} the
    /// list is {"a","b"} and the index is 0 or 1.
    /// </summary>
    public string GetRandomBaseSound()
    {
        if (soundBasic != null)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < soundBasic.Length; i++)
            {
                if (string.IsNullOrEmpty(soundBasic[i]))
                    continue;

                list.Add(soundBasic[i]);
            }

            // Null is returned when every entry is null or empty, not only when the array itself
            // is missing.
            if (list.Count > 0)
                return list[Random.Range(0, list.Count)];
        }

        return null;
    }

    /// <summary>
    /// Same filtering and uniform pick as GetRandomBaseSound, applied to soundUpgrade.
    /// </summary>
    public string GetRandomUpgradeSound()
    {
        if (soundUpgrade != null)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < soundUpgrade.Length; i++)
            {
                if (string.IsNullOrEmpty(soundUpgrade[i]))
                    continue;

                list.Add(soundUpgrade[i]);
            }

            if (list.Count > 0)
                return list[Random.Range(0, list.Count)];
        }

        return null;
    }
}
