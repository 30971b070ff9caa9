using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The button the screens use. A click, or Press, runs onClick with the click sound unless the
/// click is denied (button inactive or not interactable, or the current screen mid-fade), in which
/// case the denied sound plays. m_pressTimer stays above zero for a moment after each press.
/// </summary>
public class PTUIScreenButton : Button
{
	private const float k_fPressTime = 0.15f;

	public TextMeshProUGUI m_textLabel;
	public PTUIToolTip m_toolTip;
	public PTAudio.EUIButtonAudio m_clickSound = PTAudio.EUIButtonAudio.Nav;

	protected float m_pressTimer = 0.0f;
	protected bool m_pressed = false;

	public void SetInteractable(bool bInteractable)
	{
		interactable = bInteractable;
		RefreshState();
	}

	public void SetNormalColor(Color color)
	{
		ColorBlock block = colors;
		block.normalColor = color;
		colors = block;
	}

	public void PlaySound(PTAudio.EUIButtonAudio eSound)
	{
		if (eSound != PTAudio.EUIButtonAudio.None && PTAudio.GetInstance() != null)
		{
			PTAudio.GetInstance().PlayUIButtonSound(eSound);
		}
	}

	public bool IsClickDenied()
	{
		if (!IsActive() || !IsInteractable())
		{
			return true;
		}
		PTUIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();
		return currentScreen != null && currentScreen.IsFading();
	}

	/// <summary>
	/// Does what a click does.
	/// </summary>
	public void Press()
	{
		if (IsClickDenied())
		{
			PlaySound(PTAudio.EUIButtonAudio.Denied);
			return;
		}
		m_pressTimer = k_fPressTime;
		PlaySound(m_clickSound);
		onClick.Invoke();
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		Press();
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		m_pressed = true;
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		m_pressed = false;
	}

	public virtual void LateUpdate()
	{
		if (m_pressTimer > 0.0f)
		{
			m_pressTimer -= RealTime.deltaTime;
		}
	}

	/// <summary>
	/// Updates the button's look; the base button has none of its own.
	/// </summary>
	public virtual void RefreshState()
	{
	}
}
