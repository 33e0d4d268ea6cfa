/*
 * Loads episode dungeon data and links it to the characters the user has collected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 에피소드 리스트
    /// </summary>
    public IEnumerator ApiEpisodeList(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_EPISODE_MODE_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                List<ApiEpisodeData> apiEpisodeData = result.json["episode_dungeon_tbl"].ToObject<List<ApiEpisodeData>>();
                // dataManager.collectionList must already be loaded, for example by ApiCollection.
                // For each collection entry in state Get, the export character for its
                // unit_table_index is looked up, and SetEpisodeData is called with that
                // character's personId.
                dataManager.LoadEpisodeList(apiEpisodeData);

                // 획득한 유닛의 에피소드 데이터를 설정
                List<ApiCollectionData> unitList = dataManager.collectionList.Where(a => a.unit_state == CollectionState.Get).ToList();
                for (int i = 0; i < unitList.Count; i++)
                {
                    ExCharacterData characterData = dataManager.GetExportCharacter(unitList[i].unit_table_index);
                    dataManager.SetEpisodeData(characterData.personId);
                }
            }

            if (result != null)
                callback(result);
        }));
    }
}
