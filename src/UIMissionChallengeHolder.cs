/*
 * Wraps one challenge entry: SetUp either shows it, fills it from level data and applies the
 * selection, or hides the holder, and Init and Refresh are passed straight on.
 */
using UnityEngine;

public class UIMissionChallengeHolder : MonoBehaviour
{
	[SerializeField] private UIMissionChallenge m_challenge;
	
	public void Init()
	{
		m_challenge.Init();
	}
	
	public void SetUp( bool visible, int challengeIndex, GameDataLevel level, bool selected )
	{
		if( visible )
		{
			gameObject.SetActive(true);
			m_challenge.gameObject.SetActive( true );
			m_challenge.SetUp( level, challengeIndex );
			Refresh( selected );
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Refresh( bool selected )
	{
		m_challenge.Refresh( selected );
	}
}
