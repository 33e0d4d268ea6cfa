// Stand-in for NGUI (UIAtlas, UISpriteData), written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

// An atlas holds the sprites it lists; no atlas data is written, so the list is empty unless filled.
public class UIAtlas : MonoBehaviour
{
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    // The sprite of that name, or null.
    public UISpriteData GetSprite(string name)
    {
        for (int i = 0; i < mSprites.Count; i++)
        {
            if (mSprites[i] != null && mSprites[i].name == name)
            {
                return mSprites[i];
            }
        }
        return null;
    }
}

[Serializable]
public class UISpriteData
{
    [SerializeField] internal string name = "";
}
