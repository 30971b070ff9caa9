using UnityEngine;

/// <summary>
/// Shows each damage effect element under an attackable while its health is below the element's
/// threshold; checked when the attackable is set up (each spawn) and after each attack.
/// </summary>
public class DamageFX : MonoBehaviour
{
	private AttackableObject m_Owner;
	private DamageFXElement[] m_Elements = new DamageFXElement[0];

	public void Init(AttackableObject owner, AttackableObjectMaterials materials)
	{
		m_Owner = owner;
		m_Elements = GetComponentsInChildren<DamageFXElement>(true);
		Refresh();
	}

	/// <summary>
	/// The attack may be null, as for melee damage; only the owner's health is read.
	/// </summary>
	public void OnAttacked(AttackInfo atk)
	{
		Refresh();
	}

	private void Refresh()
	{
		float fHealth = m_Owner.GetHP() / m_Owner.GetInitialHP();
		foreach (DamageFXElement element in m_Elements)
		{
			element.gameObject.SetActive(fHealth < element.HealthThreshold);
		}
	}
}
