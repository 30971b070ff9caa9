/*
 * Plays a PTAudio sound attached to this object a set delay after each enable, up to playCount
 * times when playCount is not 0, and on destroy stops the sound if it loops.
 */
using UnityEngine;

public class PTAudioPlayOnEnable:MonoBehaviour
{
	public string audioID;
	public bool looping;
    public float delay;

	AudioSource audioSrc;

    public int playCount;
	public float volume = 1f;

    AudioBankSetup aBS;

    float timer;
    bool audioPlayed;

    int counter;

    void Awake()
    {
        aBS = GetComponent<AudioBankSetup>();
        if (aBS != null)
        {
            aBS.Initialize();
        }

        counter = 0;
    }


    void Update()
    {
        if (!audioPlayed)
        {
            timer += Time.deltaTime;
            if (timer > delay)
            {
				// Parents the source to this transform, so it follows the object and the position
				// argument is ignored.
				audioSrc = PTAudio.GetInstance().Play(audioID, Vector3.zero, volume, looping, this.transform);
                ++counter;
                audioPlayed = true;

            }
        }
    }

	void OnEnable()
	{
        // Reset rearms Update; counter rises once per play, so a playCount of 3 allows three
        // enables to play.
        if (playCount == 0 || counter < playCount)
        {
            Reset();
        }
	}

	void OnDestroy()
	{
		if(PTAudio.GetInstance() != null && audioSrc != null)
		{
			if(looping)
			{
				PTAudio.GetInstance().StopLoopingSound(audioSrc);
			}
		}
	}

    void Reset()
    {
        timer = 0;
        audioPlayed = false;
    }
}
