/*
 * A screen button that derives a visual style from its interactable, semi-interactable, selected
 * and highlighted flags, then applies a matching sprite, tint, text colour and flashing glow
 * overlay. LateUpdate handles the device back button, the one-time highlight on awake and the
 * overlay flash, then calls RefreshState. RefreshState calls ApplyStyle only when the style or the
 * shown pressed state has changed. OnEnable runs SetupGlowOverlay to find or build the overlay
 * that ApplyStyle shows and hides.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;

public class UINavButton : PTUIScreenButton
{
	public Sprite m_defaultSprite;
	public Sprite m_pressedSprite;
	public Sprite m_selectedSprite;
	public Sprite m_highlightedSprite;

	public Sprite m_highlightOverlay;

	public bool m_highlightOnAwake;
	public bool m_toggleTextColorSelected;

	public Color m_defaultColor = Color.white;
	public Color m_nonInteractibleColor = Color.gray;
	public Color m_semiInteractibleColor = Color.red;

	public Color m_unselectedTextColor = Color.black;
	public Color m_selectedTextColor = Color.white;

	protected bool m_runningInEditMode = false;

	protected bool m_semiInteractible = false;
	protected bool m_selected = false;
	protected bool m_highlighted = false;
	
	/// <summary>
	/// None is never computed by RefreshState, so the first RefreshState always applies a style.
	/// </summary>
	protected Style m_visibleStyle = Style.None;
	protected bool m_visiblePressed = false;

	protected Image m_glowOverlayImage					= null;

	/// <summary>
	/// AutoDetect becomes Yes the first time the back button is pressed while the label carries a
	/// back-like string ID. A button set to No never responds to the back button.
	/// </summary>
	public enum RespondsToBackButton
	{
		AutoDetect = 0,
		Yes,
		No,
	}

	public RespondsToBackButton m_respondToBackButton = RespondsToBackButton.AutoDetect;
	
	protected enum Style
	{
		None = 0,
		Default,
		NonInteractible,
		SemiInteractible,
		Selected,
		Highlighted,
	}
	
	
	protected float m_fPressTimerRate = 8.0f;
	
	protected float m_fMaxButtonScale = 1.04f;


	protected override void OnEnable()
	{
		base.OnEnable();

		if(m_glowOverlayImage == null)
		{
			this.SetupGlowOverlay();
		}
		
		m_runningInEditMode = false;
	}

	/// <summary>
	/// Compares the DrateLinStringID on the text label against a fixed set of dismissive IDs. A
	/// missing label or a missing ID component gives false.
	/// </summary>
	private bool HasBackText()
	{
		if (m_textLabel != null)
		{
			DrateLinStringID tid = m_textLabel.GetComponent<DrateLinStringID>();
			if (tid != null)
			{
				if (tid.StringID == "STR_BACK" ||
				    tid.StringID == "STR_NOT_NOW" ||
				    tid.StringID == "STR_CANCEL" ||
				    tid.StringID == "STR_NO_THANKS" ||
				    tid.StringID == "STR_NOTHANKS" ||
				    tid.StringID == "STR_NO" ||
				    tid.StringID == "STR_REVERTANDEXIT")
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Raycasts the UI at the button's centre, projected to screen space through the main camera.
	/// No hits, or no RectTransform, count as obscured, so back presses are ignored in those cases.
	/// </summary>
	private bool IsButtonObscured()
	{
		List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();

		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			var pointerData = new UnityEngine.EventSystems.PointerEventData(EventSystem.current);
			Vector3 center = transform.TransformPoint(rt.rect.center);
			Vector3 centerScreen =  PTUIScreenManager.GetMainCamera().WorldToScreenPoint(center);

			pointerData.position = centerScreen;

			EventSystem.current.RaycastAll(pointerData, results);
			if (results.Count > 0)
			{
				if (SceneUtil.IsDescendantOf (base.gameObject.transform, results[0].gameObject.transform))
				{
					return false; // top hit is our button or child of our button;
				}
			}
		}
		return true; // top hit is NOT our button or child of our button;
	}

	public override void LateUpdate()
	{
		base.LateUpdate();

		if(Global.BackButtonPressed())
		{
			if (m_respondToBackButton == RespondsToBackButton.AutoDetect)
			{
				if (HasBackText())
				{
					m_respondToBackButton = RespondsToBackButton.Yes;
				}
			}

			// Presses only when the button would accept a click and its own hierarchy is topmost
			// at its centre.
			if (m_respondToBackButton == RespondsToBackButton.Yes && !IsClickDenied() && !IsButtonObscured())
			{
				this.Press();
			}
		}

		if (m_runningInEditMode)
		{
			m_highlighted = m_highlightOnAwake;
		}
		else
		{
			// m_highlightOnAwake is used up once and becomes a plain highlight that SetHighlighted
			// can later clear.
			if (m_highlightOnAwake)
			{
				m_highlightOnAwake = false;
				m_highlighted = true;
			}
		}

		// Flash the overlay image while it is visible
		if(m_glowOverlayImage != null && m_glowOverlayImage.gameObject.activeSelf)
		{
			// Alpha swings between 0 and 1, one cycle taking about 0.79 s.
			float flash = Mathf.Sin(RealTime.time * 8.0f) * 0.5f + 0.5f;
			Color col = m_glowOverlayImage.color;
			col.a = flash;
			m_glowOverlayImage.color = col;
		}

		RefreshState();
	}
	
	public void SetSemiInteractible(bool semiInteractible)
	{
		m_semiInteractible = semiInteractible;
	}
	
	public void SetHighlighted(bool highlighted)
	{
		m_highlighted = highlighted;
	}
	
	public void SetSelected(bool selected)
	{
		m_selected = selected;
	}
	
	
	
	public bool IsSemiInteractible()
	{
		return m_semiInteractible;
	}
	
	public bool IsHighlighted()
	{
		return m_highlighted;
	}
	
	public bool IsSelected()
	{
		return m_selected;
	}
	
	public bool IsButtonPressed()
	{
		return IsPressed();
	}
	
	/// <summary>
	/// Priority order is not interactable, then semi-interactable, then selected, then highlighted,
	/// otherwise default. For example, a button that is both selected and highlighted shows
	/// Selected.
	/// </summary>
	public override void RefreshState()
	{
		Style persistentStyle = Style.Default;
		if (!this.IsInteractable())
		{
			persistentStyle = Style.NonInteractible;
		}
		else if (m_semiInteractible)
		{
			persistentStyle = Style.SemiInteractible;
		}
		else if (m_selected)
		{
			persistentStyle = Style.Selected;
		}
		else if (m_highlighted)
		{
			persistentStyle = Style.Highlighted;
		}
		
		
		bool lastVisiblePressed = m_visiblePressed;

		// The shown pressed state follows m_pressTimer: it switches on while the timer is positive
		// and off once it reaches zero.
		if (m_visiblePressed)
		{
			if (m_pressTimer <= 0.0f)
			{
				m_visiblePressed = false;
			}
		}
		else
		{
			if (m_pressTimer > 0.0f)
			{
				m_visiblePressed = true;
			}
		}
		
		if (persistentStyle != m_visibleStyle ||
		    lastVisiblePressed != m_visiblePressed)
		{
			// state changed
			m_visibleStyle = persistentStyle;
			m_visiblePressed = m_pressed;
			
			ApplyStyle();
		}
	}

	/// <summary>
	/// Looks for the first direct child named GlowOverlay. If that child has no Image, one is added
	/// using the sliced m_highlightOverlay sprite. If that sprite is null, the overlay stays unset
	/// and OnEnable tries again on the next enable.
	/// </summary>
	private void SetupGlowOverlay()
	{
		if(m_glowOverlayImage != null)
		{
			return;
		}

		Transform overlay = null;
		for(int i = 0; i < this.transform.childCount; ++i)
		{
			if( this.transform.GetChild(i) && this.transform.GetChild(i).name == "GlowOverlay")
				{
					overlay = this.transform.GetChild(i);
					break;
				}
		}

		if(overlay == null)
		{
			return;
		}

		RectTransform rect_highlight = null;
		RectTransform rect_button = this.GetComponent<RectTransform>();
		rect_highlight = overlay.GetComponent<RectTransform>();

		GameObject highlightObject = overlay.gameObject;
		Image highlightImage = highlightObject.GetComponent<Image>();
		if(highlightImage == null)
		{
			if(m_highlightOverlay == null)
			{
				return;
			}
			m_glowOverlayImage = highlightObject.AddComponent<Image>();
			m_glowOverlayImage.sprite = m_highlightOverlay;
			m_glowOverlayImage.type = Image.Type.Sliced;
		}
		else
		{
			m_glowOverlayImage = highlightImage;
		}

		// Stretches the overlay to fill the button exactly, with anchors at the corners and zero
		// offsets.
		rect_highlight.pivot = rect_button.pivot;
		rect_highlight.anchoredPosition = Vector2.zero;
		rect_highlight.anchorMin = Vector2.zero;
		rect_highlight.anchorMax = Vector2.one;
		rect_highlight.offsetMin = Vector2.zero;
		rect_highlight.offsetMax = Vector2.zero;

		// The overlay starts hidden; ApplyStyle shows it only for the highlighted, unpressed
		// style.
		m_glowOverlayImage.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Selected and Highlighted swap the sprite but keep the default tint. NonInteractible and
	/// SemiInteractible keep the default sprite but change the tint and text colour.
	/// </summary>
	private void ApplyStyle()
	{
		Color color = m_defaultColor;
		Color textColor = m_defaultColor;
		Sprite sprite = m_defaultSprite;
		
		switch (m_visibleStyle)
		{
		case Style.NonInteractible:
			color = m_nonInteractibleColor;
			textColor = m_nonInteractibleColor;
			break;
		case Style.SemiInteractible:
			color = m_semiInteractibleColor;
			textColor = m_semiInteractibleColor;
			break;
		case Style.Selected:
			sprite = m_selectedSprite;
			break;
		case Style.Highlighted:
			sprite = m_highlightedSprite;
			break;
		case Style.Default:
		default:
			break;
		}

		if(m_visibleStyle == Style.Highlighted && !m_visiblePressed)
		{
			if(m_glowOverlayImage != null && !m_glowOverlayImage.gameObject.activeSelf)
			{
				m_glowOverlayImage.gameObject.SetActive(true);
			}
		}
		else
		{
			if(m_glowOverlayImage != null && m_glowOverlayImage.gameObject.activeSelf)
			{
				m_glowOverlayImage.gameObject.SetActive(false);
			}
		}


		// The pressed sprite overrides any style sprite, except on a non-interactable button.
		if (m_visiblePressed && this.IsInteractable())
		{
			sprite = m_pressedSprite;
		}
		
		
		Image backgroundImage = GetComponent<Image>();
		if (backgroundImage != null)
		{
			backgroundImage.sprite = sprite;
			backgroundImage.color = color;
		}
		
		if (m_textLabel != null)
		{
			// With the toggle on, Selected and Default use the selected and unselected text
			// colours, and the other styles keep the style's text colour.
			if (m_toggleTextColorSelected==true)
			{
				if (m_visibleStyle==Style.Selected)
					m_textLabel.color = m_selectedTextColor;
				else if (m_visibleStyle==Style.Default)
					m_textLabel.color = m_unselectedTextColor;
				else
					m_textLabel.color = textColor;
			}
			else
			{
				m_textLabel.color = textColor;
			}
		}
	}
}
