/*
 * Pools a visual effect instance and ends it on a timer. While enabled, Update adds frame time to
 * currentTime until it reaches endTime; the object then hides itself and hands itself to its
 * FXManager, which either queues it for reuse or destroys it. Flame, EndTime and EndFlame stay in
 * step, because each setter recomputes endTime or endFlame from the frame rate. Awake records each
 * particle system's start size so that SetParticleScale can scale from those first values.
 * SetActive(true) resets the timer before enabling, so a reused instance starts its count from
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Candlelight;

public class FXData : MonoBehaviour
{
    public enum FXType
    {
        GAME,
        NGUI,
    }

    [SerializeField]
    private FXType type = FXType.GAME;
    public FXType Type { get { return type;} set { type = value; } }

    [SerializeField]
    private bool autoRelease = true;
    public bool AutoRelease { get { return autoRelease; } set { autoRelease = value; } }
    
    [SerializeField]
    private bool autoDestroy;
    public bool AutoDestroy { get { return autoDestroy; } set { autoDestroy = value; } }

    [SerializeField]
    private bool loop;
    public bool Loop { get { return loop; } set { loop = value; } }

    [SerializeField]
    [PropertyBackingField("Flame", typeof(RangeAttribute), 1f, 120f)]
    private int flame = 30;
    public int Flame
    {
        get { return flame; }
        // Changing the rate keeps endFlame and recomputes endTime. For example, endFlame 60 at 30
        // frames per second gives 2 seconds. Both operands are cast to float so the division keeps
        // its fraction.
        set { flame = value; endTime = (float)endFlame / (float)flame; }
    }

    [SerializeField]
	[PropertyBackingField("EndTime", typeof(RangeAttribute), 0f, 100f)]
    private float endTime;
    public float EndTime
    {
        get { return endTime; }
        // For example, endTime 1.5 at 30 frames per second stores endFlame 45. endTime keeps the
        // value as set and is not recomputed from the rounded frame count.
        set { endTime = value; endFlame = Mathf.RoundToInt(endTime * flame); }
    }

    [SerializeField]
    [PropertyBackingField("EndFlame", typeof(RangeAttribute), 0f, 3000f)]
    private int endFlame;
    public int EndFlame
    {
        get { return endFlame; }
        // For example, 90 frames at a rate of 30 gives an endTime of 3 seconds, which Update then
        // checks against currentTime.
        set { endFlame = value; endTime = (float)endFlame / (float)flame; }
    }

    [SerializeField]
    private bool particleControl;
    public bool ParticleControl { get { return particleControl; } set { particleControl = value; } }

    /// <summary>
    /// Seconds since the last Reset. Update advances it only when autoRelease is on and loop is
    /// off.
    /// </summary>
    public float currentTime;
    /// <summary>
    /// Mirrors the component's enabled state, through OnEnable and OnDisable.
    /// </summary>
    public bool play;
    public FXManager fxManager { get; set; }
    public List<float> initParticleScaleList;

    void Awake()
    {
        // Particle Init Scale
        if(ParticleControl)
        {
            initParticleScaleList = new List<float>();
            // The list index matches the order of GetComponentsInChildren with inactive children
            // included. SetParticleScale reads the same order and relies on it.
            ParticleSystem[] particleSystemList = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particleSystemList.Length; i++)
            {
                initParticleScaleList.Add(particleSystemList[i].startSize);
            }
        }
    }

    public void OnEnable()
    {
        play = true;
    }
    
    public void OnDisable()
    {
        play = false;
    }

    void Update ()
    {
        if(autoRelease)
        {
            if(!loop)
            {
                // The check runs before the increment, so release happens on the first Update
                // after the time is reached. An endTime of 0 releases on the very first Update.
                if(currentTime >= endTime)
                {
                    // Release를 시그널을 쏴서 발생시키는 방식과 체크하여 비활성화하는 방식 중 후자를 사용
                    gameObject.SetActive(false);
                    // Outside play mode, or with no manager assigned, the object is only
                    // deactivated and stays in place.
                    if (Application.isPlaying && fxManager)
                    {
                        if (autoDestroy)
                        {
                            fxManager.AddDestroyFXData(this);
                        }
                        else
                        {
                            fxManager.AddDisabledFXData(this);
                        }
                    }
                    return;
                }
                currentTime += Time.deltaTime;
            }
        }
    }

    public void Reset()
    {
       currentTime = 0;
    }

    public void SetActive(bool value)
    {
        if(value)
        {
            Reset();
        }
        gameObject.SetActive(value);
    }

    public void Kill()
    {
        // Unlike the timed release in Update, a play-mode Kill with no manager destroys the
        // GameObject outright.
        gameObject.SetActive(false);
        if (Application.isPlaying)
        {
            if (fxManager)
            {
                if (autoDestroy)
                {
                    fxManager.AddDestroyFXData(this);
                }
                else
                {
                    fxManager.AddDisabledFXData(this);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
    
    public void SetParticleScale(float scale)
    {
        if (ParticleControl)
        {
            // init -> scale
            ParticleSystem[] particleSystemList = gameObject.GetComponentsInChildren<ParticleSystem>(true);

            for (int i = 0; i < particleSystemList.Length; i++)
            {
                // Each call multiplies the recorded first size, so repeated calls don't compound.
                // For example, scale 2 on a start size of 0.5 gives 1.
                particleSystemList[i].startSize = initParticleScaleList[i] * scale;
            }
        }

    }
}
