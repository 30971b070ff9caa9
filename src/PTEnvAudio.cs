using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[RequireComponent(typeof(SphereCollider))]
public class PTEnvAudio : MonoBehaviour
{
    #region Editor Variables

    public string envAudioID;
    public bool playImmediately = false;
    public bool looping = true;
    public float volume = 1f;

    public float distance = 40f;
    public bool repeat = true;
    public float minRepeatGap = 5f;
    public float maxRepeatGap = 10f;

    #endregion

    #region Private Variables

    SphereCollider trigger;
    AudioSource audioSrc;
    AudioBankSetup aBS = null;

    float repeatTimer = 0f;
    bool repeatActive = false;

    #endregion

    #region Gizmos

    public const float k_handleSize = 0.75f;
    public const float k_handleSpacing = 0.35f;

    public static Color k_gizmoCol = new Color(102f / 255f, 0, 1, 0.3f);
    public static Color k_gizmoColBold = new Color(102f / 255f, 0, 1f, 1f);

    #endregion

    #region Unity Functions

    void Awake()
    {
        trigger = GetComponent<SphereCollider>();
        aBS = GetComponent<AudioBankSetup>();

        if (aBS != null)
        {
            aBS.Initialize();
        }

        trigger.isTrigger = true;
        trigger.radius = distance / transform.localScale.x;
        gameObject.layer = LayerHelper.GetIgnoreRaycastLayer();

        repeatActive = false;

        if (looping)
        {
            repeat = false;
        }

        if (repeat)
        {
            repeatTimer = UnityEngine.Random.Range(minRepeatGap, maxRepeatGap);
        }
    }

    void Start()
    {
        if (playImmediately)
        {
            audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);

            if (audioSrc != null)
            {
                if (looping)
                {
                    audioSrc.maxDistance = distance;
                }
                else if (repeat)
                {
                    repeatActive = true;
                }
            }
        }
    }

    void Update()
    {
        if (repeatActive)
        {
            repeatTimer -= Time.deltaTime;

            if (repeatTimer <= 0f)
            {
                audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);
                repeatTimer = UnityEngine.Random.Range(minRepeatGap, maxRepeatGap);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "MainCamera")
        {
            audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);

            if (audioSrc != null)
            {
                if (looping)
                {
                    audioSrc.maxDistance = distance;
                }
                else if (repeat)
                {
                    repeatActive = true;
                }
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "MainCamera" && audioSrc != null)
        {
            if (looping)
            {
                PTAudio.GetInstance().StopLoopingSound(audioSrc);
            }
            else if (repeat)
            {
                repeatActive = false;
            }
        }
    }

    #endregion
}
