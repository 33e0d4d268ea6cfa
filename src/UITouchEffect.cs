/*
 * Plays a touch effect wherever mouse button 0 goes down, using at most three pooled instances.
 * Update uses the first UI camera, and only when that camera handles mouse input; it moves an idle
 * instance to the world point and runs PlayEffect. An instance counts as idle while its GameObject
 * is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITouchEffect : MonoBehaviour
{
    private GameObject effect_prefab;
    private List<Animator> touchEffectList = new List<Animator>();

    void Start()
    {
        if (effect_prefab == null)
        {
            effect_prefab = ResourceHelper.LoadPrefab("UI/ef_touch_point");
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (UICamera.list.size > 0)
            {
                UICamera cam = UICamera.list[0];
                if (cam.useMouse)
                {
                    var animator = GetReadyEffect();
                    if (animator != null)
                    {
                        Vector3 pos = cam.cachedCamera.ScreenToWorldPoint(Input.mousePosition);
                        animator.transform.position = pos;
                        StartCoroutine(PlayEffect(animator));
                    }
                }
            }
        }
    }

    private Animator GetReadyEffect()
    {
        Animator animator = null;
        for (int i = 0; i < touchEffectList.Count; i++)
        {
            if (!touchEffectList[i].gameObject.activeSelf)
            {
                animator = touchEffectList[i];
                break;
            }
        }
        // When all three instances are playing, this returns null and Update skips the tap.
        if (animator == null && touchEffectList.Count < 3)
        {
            var obj = NGUITools.AddChild(gameObject, effect_prefab);
            animator = obj.GetComponent<Animator>();
            touchEffectList.Add(animator);
        }
        return animator;
    }

    private IEnumerator PlayEffect(Animator animator)
    {
        animator.gameObject.SetActive(true);
        // The coroutine waits one frame after activation before reading the animator's state, then
        // waits for that state's length before hiding the instance so it can be reused.
        yield return null;
        var info = animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(info.length);
        animator.gameObject.SetActive(false);
    }
}
