/*
 * Shows a single dialog box through a four-state machine in Update: an in-animation,
 * character-by-character text reveal, a timed wait, then an out-animation after which the object
 * hides itself. Show sets the text, portrait, faction colour, speaker name and an audio ID. Voice
 * lines duck listener and music volume while the box animates in, and restore them when the voice
 * ends or the final dialog closes. A duration of -1 keeps the box open until Clear sets a short
 * timer, while Reset drops straight to Idle.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUDMissionDialogPopup : MonoBehaviour 
{
	/// <summary>
	/// Duration meaning no timeout; Show treats any other duration as the final dialog.
	/// </summary>
	private const float k_durationCheck = -1f;
	private const float k_audioFadeRate = 3f;
	private const float k_audioListenerDecreaseVol = 0.3f;
	private const float k_musicFadeDownRate = 2f;
	private const float k_musicFadeUpRate = 1f;
	private const float k_musicDecreaseVolFactor = 0.2f;


    enum EState
    {
		AnimIn,
		Waiting,
		AnimOut,
		
		Idle
	}	
	
	private EState m_state = EState.Idle;
	/// <summary>
	/// Fraction of the text revealed per second, so any text, whatever its length, takes 0.5 s to
	/// appear.
	/// </summary>
	private float m_revealRate = 2f;

	private string m_audioID = "UI_Terminal";

	public Image m_image;
	
	public TextMeshProUGUI m_text;

    public TextMeshProUGUI m_characterName;

	private float m_timer;
	private float m_musicTimer = 2f;

	private int m_totalChars;
	private int m_visibleChars;
	private float m_revealTimer;
	private float m_characterNameAlpha;
	private bool m_useRealTime;
	
	public Animation m_anim;
	
	public string m_inClip;
	public string m_outClip;
	
	public Image[] m_colorableImages;
	
	public Color m_hostileColor;
	public Color m_friendlyColor;
	private Color m_factionColor;

	public bool m_useLongCharacterName = false;
	
	private AudioSource m_audioSrc = null;
	private bool m_audioIsVO = false;
	private bool m_bVOPlaying = false;
	private bool m_bVOFading = false;
	private bool m_bMusicDecreasingOrMin = false;
	private bool m_bFinalDialog = false;
	private bool m_bVOWaitForAnimOut = false;
	
	void Awake()
	{
		//make your own material
		m_image.material = new Material(m_image.material);
		m_musicTimer = 2f;
		m_bVOPlaying = false;
		m_bVOFading = false;
		m_bMusicDecreasingOrMin = false;
		m_bVOWaitForAnimOut = false;
		m_audioSrc = null;
	}
	
	void Update()
	{
		float delTime = m_useRealTime ? RealTime.deltaTime : Time.deltaTime;
		if ( m_musicTimer >= 0f )
			m_musicTimer -= delTime;
	
		switch ( m_state )
		{
			case EState.AnimIn:
				// For voice lines, listener volume is lowered, and if music is playing it is
				// turned down by a fifth of its stored volume at fade rate 2, with the flag set so
				// this does not repeat.
				if (!m_bMusicDecreasingOrMin && m_audioIsVO )
				{
					PTAudio.GetInstance().DecreaseListenerVolume(k_audioListenerDecreaseVol);

					if ( PTMusic.GetInstance().IsMusicPlaying() )
					{
						float currentVolume = PTMusic.GetInstance().GetStoredVolume();
						PTMusic.GetInstance().DecreaseVolume(currentVolume*k_musicDecreaseVolFactor, k_musicFadeDownRate);
						m_bMusicDecreasingOrMin = true;
					}
				}				

				if (m_anim.isPlaying == false)
				{
					// Audio starts only after the in-animation has finished.
					m_state = EState.Waiting;
					PlayAudio();
				}
				break;
			case EState.Waiting:
				m_revealTimer = Mathf.Clamp(m_revealTimer + delTime * m_revealRate, 0.0f, 1.0f);
				// 40 characters after 0.25 s: reveal 0.5, so 20 are visible.
				m_visibleChars = (int)Mathf.Lerp(0, m_totalChars, m_revealTimer);
				m_text.maxVisibleCharacters = m_visibleChars;
			
				if( m_characterName != null )
				{
					Color charColor = m_factionColor;
					// The name reaches full alpha after a quarter second, and Max keeps it from
					// dropping when a new Show restarts the reveal.
					charColor.a = Mathf.Max( m_characterNameAlpha, Mathf.Clamp01( m_revealTimer * 2.0f ) );
					m_characterNameAlpha = charColor.a;
					m_characterName.color = charColor;
				}
                
				
				// A negative timer (duration -1) skips the countdown, so the box waits until Clear
				// or Reset.
				if ( m_timer > 0)
				{
					m_timer = Mathf.Max( 0.0f, m_timer - delTime  );
					if ( !m_bVOWaitForAnimOut )
					{			
						//normal dialog, no conditions
						if ( m_bVOPlaying )
						{
							// When the voice line ends before the timer does, music and listener
							// volume come back early, and clearing m_bVOPlaying makes this happen
							// once.
							if ( !m_bVOFading && m_audioSrc != null && !m_audioSrc.isPlaying )
							{
								float currentVolume = PTMusic.GetInstance().GetStoredVolume();
								PTMusic.GetInstance().IncreaseVolume(currentVolume, k_musicFadeUpRate);
								PTAudio.GetInstance().IncreaseListenerVolume(k_musicFadeUpRate);
								m_bMusicDecreasingOrMin= false;
								m_bVOPlaying = false;
							}
						}
					}
					// The timer reaching zero starts the out-animation and fades any voice still
					// playing.
					if ( m_timer <= 0f)
					{
						m_anim.Play(m_outClip);
						FadeVOAudio();
						m_state = EState.AnimOut;
					}
				}
				break;
			case EState.AnimOut:
				// Goes idle and hides only after both the out-animation and the voice fade are
				// done.
				if ( m_anim.isPlaying == false && !m_bVOFading)
				{
					m_state = EState.Idle;					
					
					//bring back the music if this is the last dialog
					if( m_bFinalDialog ) 
					{	
						float currentVolume = PTMusic.GetInstance().GetStoredVolume();
						PTMusic.GetInstance().IncreaseVolume(currentVolume, k_musicFadeUpRate);
						PTAudio.GetInstance().IncreaseListenerVolume(k_musicFadeUpRate);
						m_bMusicDecreasingOrMin = false;
					}
					
					gameObject.SetActive(false);
				}
				break;
		}
		
		if ( m_bVOFading )
		{
			// Fades the voice at 3 volume units per second of unscaled time, about a third of a
			// second from full.
			if ( m_audioSrc.volume > 0f )
			{
				m_audioSrc.volume -= k_audioFadeRate * Time.unscaledDeltaTime;
			}
			else
			{
				m_audioSrc.volume = 0f;
				m_bVOFading = false;
			}
		}

		// New random noise offsets every frame, written to this instance's own copy of the
		// material.
		Vector4 vNoiseOp = new Vector4(2.0f, 3.0f, 0f, 0f);
		vNoiseOp.z = UnityEngine.Random.Range(0.0f, 1.0f);
		vNoiseOp.w = UnityEngine.Random.Range(0.0f, 1.0f);
		m_image.material.SetVector("_NoiseOfsAndScale", vNoiseOp );
	}

	public void Show(Sprite dialogSprite, string dialogTextID, float duration, 
		bool useRealTime = false, string audioBankName = null, bool voWaitForAnimOut = false)
	{		
		m_useRealTime = useRealTime;
		m_bVOWaitForAnimOut = voWaitForAnimOut;
		// Any timed duration marks this as the final dialog, so closing it restores music; untimed
		// (-1) dialogs do not.
		m_bFinalDialog = duration != k_durationCheck ? true : false;
		
		m_image.sprite = dialogSprite;
		m_text.text = GameText.ReplaceTokens(GameText.Get(dialogTextID, true));

		Game g = Game.GetInstance();
		
		if ( g != null )
		{
			// Audio ID: with a voice bank loaded, VO_, the level ID and the text ID; otherwise,
			// given a bank name, that name and the text ID; otherwise no voice, and PlayAudio
			// plays the terminal sound instead.
			if ( g.GetAudioBankVO() != null )
			{
				string levelName = GameData.GetInstance().GetSelectedLevel().GetID();
				if ( levelName != null )
				{
					m_audioID = "VO_" + levelName + "_" + dialogTextID;
					m_audioIsVO = true;
				}
			}
			else if ( audioBankName != null )
			{
				m_audioID = audioBankName + "_" + dialogTextID;
				m_audioIsVO = true;
			}
			else
			{
				m_audioIsVO = false;
			}
		}
		else if ( audioBankName != null && dialogTextID != string.Empty )
		{
			m_audioID =  audioBankName + "_" + dialogTextID;
			m_audioIsVO = true;
		}
		else
		{
			m_audioIsVO = false;
		}
    
		m_totalChars = m_text.text.Length;
		m_visibleChars = 0;
		m_text.maxVisibleCharacters = m_visibleChars;
		m_text.enabled = true;
		
		m_timer = duration;
		m_revealTimer = 0f;
		
		// Showing again while animating in or waiting swaps the text and restarts the reveal
		// without replaying the in-animation, and plays the audio at once.
		if(m_state != EState.Waiting && m_state != EState.AnimIn)
		{
			m_anim.Stop();
			m_anim.Play(m_inClip);
			gameObject.SetActive(true);
			m_state = EState.AnimIn;
			m_bMusicDecreasingOrMin = false;
			m_characterNameAlpha = 0f;
		}
		else
		{
			PlayAudio();
		}
		
		// Faction follows the sprite name: names containing "Friendly" get the friendly colour,
		// while other names and a null sprite get the hostile one.
		bool friendly = dialogSprite != null && dialogSprite.name.Contains("Friendly");
		m_factionColor = friendly ? m_friendlyColor : m_hostileColor;
		for(int i = 0; i < m_colorableImages.Length; i++)
		{
			m_colorableImages[i].color = m_factionColor;
		}
		

		if( m_characterName != null )
		{
			m_characterName.text = string.Empty;
			// The name panel stays hidden unless a portrait matches the sprite name; a matched
			// name starts transparent and fades in during Waiting.
			m_characterName.transform.parent.gameObject.SetActive( false );

			if (dialogSprite != null)
			{
				UICharacterPortrait uiCharacterPortrait = UICharacterPortraits.GetInstance().FindBySpriteName(dialogSprite.name);
				if ( uiCharacterPortrait != null )
				{
					// Get and apply name.
					m_characterName.text = GameText.Get( m_useLongCharacterName ? uiCharacterPortrait.m_nameStringID : uiCharacterPortrait.m_shortNameID ) ;

					// Show it.
					Color nameColor = m_factionColor;
					nameColor.a = 0.0f;
					m_characterName.color = nameColor;
					m_characterName.transform.parent.gameObject.SetActive( true );
				}
			}
		}
	}
	
	public void Clear(bool finalDialog = true)
	{
		// A small positive timer lets a waiting box finish on the next frame, untimed dialogs
		// included, through the normal out-animation.
		m_timer = 0.01f;
		m_bFinalDialog = finalDialog;
	}
	
	public void Reset()
	{
		// Unlike Clear, this skips the animation and audio restoration and hides the box at once.
		m_state = EState.Idle;
		m_timer = 0f;
		m_revealTimer = 0f;
		
		m_image.sprite = null;
		m_text.text = string.Empty;
		
		gameObject.SetActive(false);
	}
	
	public bool IsIdle()
	{
		return m_state == EState.Idle;
	}
	
	public bool IsWaiting()
	{
		return m_state == EState.Waiting;
	}
	
	void PlayAudio()
	{
		// Voice plays only while the VO volume setting is above zero. The object's AudioSource is
		// reused or added on first use, and any fade in progress is cancelled so the new line is
		// not faded out.
		if ( m_audioIsVO && GameData.GetInstance().GetSettings().VOVolume > 0.0f )
		{
			if ( m_audioSrc != null && m_bVOFading )
			{
				m_bVOFading = false;
			}
			m_audioSrc = gameObject.GetComponent<AudioSource>();
			if ( m_audioSrc == null )
			{
				m_audioSrc = gameObject.AddComponent<AudioSource>();
			}
			PTAudio.GetInstance().PlayOnAudioSource(m_audioSrc, m_audioID);
			m_bVOPlaying = true;
		}
		else
		{
			PTAudio.GetInstance().Play2D("UI_Terminal");
		}
	}
	
	public void FadeVOAudio()
	{
		// Only starts a fade while a voice is actually playing; Update then lowers the volume and
		// clears the flag.
		if ( m_audioSrc != null && m_audioSrc.isPlaying )
		{
			m_bVOFading = true;
		}
	}
}
