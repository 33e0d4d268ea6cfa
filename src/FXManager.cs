/*
 * Pools effect instances by prefab name in two multi-value dictionaries, one for live instances
 * and one for idle ones. MakeFXData loads a prefab from an asset bundle or from the "FX/" resource
 * folder and builds instances. GAME effects are parented under this manager and NGUI effects under
 * a "UI FX" child of the UI root. Each new instance is deactivated and added to the idle pool.
 * ActivateFX moves the first idle instance to the live pool and enables it. FXData later calls
 * AddDisabledFXData or AddDestroyFXData when it ends. Instances are named after their prefab key,
 * so fx.name is the dictionary key for both pools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FXManager : Singleton<FXManager>
{
    /// <summary>
    /// Batch size that ActivateFX with a position, and LoadFX by name, create when a name has too
    /// few instances.
    /// </summary>
    private const int MIN_OBJ_COUNT = 8;
    Transform myTransform;

    GameObject targetNGUI;
    GameObject targetNGUIFX;

    private MultiValueDictionary<string, FXData> _enabledFXDataMultiDic = new MultiValueDictionary<string, FXData>();
    private MultiValueDictionary<string, FXData> _disabledFXDataMultiDic = new MultiValueDictionary<string, FXData>();

    public override void Init()
    {
        myTransform = transform;
    }

    public void SetRootUI(GameObject go)
    {
        targetNGUI = go;
        // Reuses an existing "UI FX" child of the root. Otherwise it creates an empty one under
        // the root. SetRootUI must run before any NGUI effect is built or returned, because those
        // are parented here.
        Transform fx = targetNGUI.transform.FindChild("UI FX");
        if (fx != null)
        {
            targetNGUIFX = fx.gameObject;
        }
        else
        {
            targetNGUIFX = new GameObject();
            targetNGUIFX.name = "UI FX";
            targetNGUIFX.transform.parent = targetNGUI.transform;
            targetNGUIFX.transform.Reset();
        }
    }

    public void LoadFXList(List<FXLoadData> list)
    {
        for(int i = 0; i < list.Count; i++)
        {
            LoadFX(list[i].name, list[i].count, list[i].fromAssetBundle);
        }
    }

    public void Clear()
    {
        // Does nothing once applicationIsQuitting is set.
        if(applicationIsQuitting)
            return;

        // Destroys only the children of this manager, which are the GAME effects. NGUI instances
        // under "UI FX" are not destroyed here, though both pools are still cleared.
        for (int i = myTransform.childCount - 1; i >= 0; i--)
        {
            Transform child = myTransform.GetChild(i);
            Destroy(child.gameObject);
        }

        _enabledFXDataMultiDic.Clear();
        _disabledFXDataMultiDic.Clear();
    }

    public void AddEnabledFXData(FXData fx)
    {
        // Depends on fx.name equalling the pool key, which MakeFXData sets.
        _enabledFXDataMultiDic[fx.name].Add(fx);
        _disabledFXDataMultiDic[fx.name].Remove(fx);
    }
    
    public void AddDisabledFXData(FXData fx)
    {
        _enabledFXDataMultiDic[fx.name].Remove(fx);
        _disabledFXDataMultiDic[fx.name].Add(fx);

        // Moves the idle instance back under its home parent, which undoes any reparenting by
        // callers such as GameBackground.
        if (fx.Type == FXData.FXType.GAME)
        {
            fx.transform.parent = myTransform;
        }
        else if (fx.Type == FXData.FXType.NGUI)
        {
            fx.transform.parent = targetNGUIFX.transform;
        }
    }

    public void AddDestroyFXData(FXData fx)
    {
        _enabledFXDataMultiDic[fx.name].Remove(fx);
        // A destroyed instance leaves the live pool and is not added to the idle pool, so
        // LoadedFXCount drops by one.
        Destroy(fx.gameObject);
    }

    public FXData MakeFXData(string fxPrefabName, bool fromAssetBundle = true)
    {
        // Returns null after logging an error if the prefab can't be loaded. Otherwise it returns
        // one new, inactive, idle-pooled instance.
        FXData fx = null;

        GameObject fxPrefab = null;
        if(fromAssetBundle)
        {
            fxPrefab = ResourceHelper.LoadFX(fxPrefabName);
        }
        else
        {
            fxPrefab = ResourceHelper.LoadPrefab("FX/" + fxPrefabName);
        }

        if (fxPrefab != null)
        {
            GameObject go = GameObject.Instantiate(fxPrefab);
            go.name = fxPrefabName;
            // The prefab's root object must carry an FXData component.
            fx = go.GetComponent<FXData>();
            fx.fxManager = this;
            
            if(fx.Type == FXData.FXType.GAME)
            {
                fx.gameObject.transform.parent = transform;
            }
            else if(fx.Type == FXData.FXType.NGUI)
            {
                fx.gameObject.transform.parent = targetNGUIFX.transform;
                fx.gameObject.transform.localPosition = Vector3.zero;
                fx.gameObject.transform.localScale = Vector3.one;
                fx.gameObject.transform.localRotation = Quaternion.identity;
            }
            
            fx.SetActive(false);
            _disabledFXDataMultiDic[fxPrefabName].Add(fx);
        }
        else
        {
            Debug.LogError("There is no this fx! " + fxPrefabName);
        }

        return fx;
    }

    /// <summary>
    /// Loads the prefab once, then yields after each instance so creation spreads over frames. A
    /// count of 8 takes eight frames. A missing prefab ends the coroutine silently, without
    /// logging.
    /// </summary>
    public IEnumerator MakeFXData(string fxPrefabName, int count, bool fromAssetBundle = true)
    {
        FXData fx = null;

        GameObject fxPrefab = null;
        if (fromAssetBundle)
        {
            fxPrefab = ResourceHelper.LoadFX(fxPrefabName);
        }
        else
        {
            fxPrefab = ResourceHelper.LoadPrefab("FX/" + fxPrefabName);
        }

        if (fxPrefab != null)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject go = GameObject.Instantiate(fxPrefab);
                go.name = fxPrefabName;
                fx = go.GetComponent<FXData>();
                fx.fxManager = this;

                if (fx.Type == FXData.FXType.GAME)
                {
                    fx.gameObject.transform.parent = transform;
                }
                else if (fx.Type == FXData.FXType.NGUI)
                {
                    fx.gameObject.transform.parent = targetNGUIFX.transform;
                    fx.gameObject.transform.Reset();
                }

                fx.SetActive(false);
                _disabledFXDataMultiDic[fxPrefabName].Add(fx);
                yield return null;
            }
        }

        yield break;
    }

    public FXData GetDeadFXData(string fxName)
    {
        // Returns an idle instance without moving it into the live pool. If none exists, it builds
        // one from the asset bundle.
        List<FXData> list = _disabledFXDataMultiDic[fxName];
        if (list.Count == 0)
        {
            return MakeFXData(fxName);
        }
        else
        {
            return list[0];
        }
    }


    // 한 씬에서 같은 FX도 개수 몇개가 변경되면 이에 맞춰서 FX 개수가 늘어나야함
    public FXData ActivateFX(string fxName, bool fromAssetBundle = true)
    {
        FXData fx = null;
        List<FXData> deadFXList = _disabledFXDataMultiDic[fxName];
        if (deadFXList.Count == 0)
        {
            fx = MakeFXData(fxName, fromAssetBundle);
        }
        else
        {
            // The first idle entry is taken. AddEnabledFXData then removes it from the idle list,
            // so the next call gets a different one.
            fx = deadFXList[0];
        }


        if (fx != null)
        {
            AddEnabledFXData(fx);
            fx.SetActive(true);
        }

        return fx;
    }

    public FXData ActivateFX(string fxName, Vector3 position, bool fromAssetBundle = true)
    {
        FXData fx = null;
        List<FXData> deadFXList = _disabledFXDataMultiDic[fxName];
        if (deadFXList == null || deadFXList.Count == 0)
        {
            // StartCoroutine runs MakeFXData up to its first yield straight away, so at most one
            // instance exists when the list is read below. The other seven of the eight follow
            // over the next frames.
            LoadFX(fxName, MIN_OBJ_COUNT, fromAssetBundle);

            // MIN_OBJ_COUNT 보다 적은 경우 사용하면 버벅거림 발생
            deadFXList = _disabledFXDataMultiDic[fxName];
            // Stays null if the prefab couldn't be loaded, in which case nothing is activated.
            fx = deadFXList.Count > 0 ? deadFXList[0] : null;
        }
        else
        {
            fx = deadFXList[0];
        }
        
        if (fx != null)
        {
            AddEnabledFXData(fx);
            if (fx.Type == FXData.FXType.GAME)
            {
                fx.transform.position = position;
            }

            if(fx.Type == FXData.FXType.NGUI)
            {
                // NGUI effects take the world position converted into UI space by GameUtil.
                fx.transform.position = GameUtil.worldToUIPoint(position);
            }

            fx.SetActive(true);
        }

        return fx;
    }

    public void LoadFXSingle(string fxName)
    {
        // Creates a single instance, and only when no instance of the name exists in either pool.
        if(!string.IsNullOrEmpty(fxName))
        {
            if (LoadedFXCount(fxName) == 0)
                MakeFXData(fxName);
        }
    }

    public void LoadFX(string fxName, bool duplicate = false)
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            // Tops the name up to MIN_OBJ_COUNT instances synchronously, using the asset bundle
            // path.
            LoadFXMax(fxName, MIN_OBJ_COUNT);
        }
    }

    public void LoadFX(string fxName, int count, bool fromAssetBundle = true)
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            StartCoroutine(MakeFXData(fxName, count, fromAssetBundle));
        }
    }

    public void LoadFXMax(string fxName, int max, bool fromAssetBundle = true)
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            int loadedCount = LoadedFXCount(fxName);
            int count = max;
            // Counts both pools. For example, with 3 loaded and max 8, five instances are made in
            // this frame. If max is already reached or exceeded, nothing is made.
            if (loadedCount < max)
            {
                count = max - loadedCount;
                for (int i = 0; i < count; i++)
                {
                    MakeFXData(fxName, fromAssetBundle);
                }
            }
        }
    }

    public int LoadedFXCount(string fxName)
    {
        int count = 0;
        // Destroyed instances are no longer counted, since AddDestroyFXData removes them.
        count += _enabledFXDataMultiDic[fxName].Count;
        count += _disabledFXDataMultiDic[fxName].Count;
        return count;
    }
}
