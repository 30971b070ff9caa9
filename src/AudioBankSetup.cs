using UnityEngine;

/// <summary>
/// Loads the audio banks an object's sounds come from, so their "bankName_ID" sound IDs can be
/// played. The owning component calls Initialize when it sets up.
/// </summary>
public class AudioBankSetup : MonoBehaviour
{
	[SerializeField]
	private PTAudioBank[] m_audioBanks;

	/// <summary>
	/// Banks already loaded are left as they are, so calling this again does no harm.
	/// </summary>
	public void Initialize()
	{
		for (int i = 0; i < m_audioBanks.Length; i++)
		{
			PTAudio.GetInstance().LoadAudioBank(m_audioBanks[i]);
		}
	}
}
