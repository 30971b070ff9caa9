/// <summary>
/// Shows a dialog described by a PTUIDialogDefinition. Open(def) stores the definition and sets the
/// title. UpdateMessage and UpdateButtons then hide every assigned button and re-enable only those
/// whose string ID is non-empty, and the parameterless Open runs last. Pressing a button records
/// its Result index, forwards the press either to the definition or to the button's own onClick
/// listeners, then closes. m_definition is shared state set by Open, and UpdateMessage and
/// UpdateButtons read it without a null check, so it must be assigned before either runs.
/// </summary>
public class PTUIDefaultDialog : PTUIDialogBase {

	[UnityEngine.SerializeField] public PTUIDialogDefinition m_definition;

	[UnityEngine.SerializeField] public DrateLinStringID	m_title;
	[UnityEngine.SerializeField] public DrateLinStringID	m_message;
	[UnityEngine.SerializeField] public DrateLinStringID	m_buttonAText;
	[UnityEngine.SerializeField] public DrateLinStringID	m_buttonBText;
	[UnityEngine.SerializeField] public DrateLinStringID	m_buttonCText;

	[UnityEngine.SerializeField] public UnityEngine.GameObject		m_buttonA;
	[UnityEngine.SerializeField] public UnityEngine.GameObject		m_buttonB;
	[UnityEngine.SerializeField] public UnityEngine.GameObject		m_buttonC;

    /// <summary>
    /// The negative values sit apart from the button indices, since ButtonB and ButtonC take 1 and
    /// 2 by implicit increment.
    /// </summary>
    public enum Result
    {
        Aborted = -2,
        None = -1,
        ButtonA = 0,
        ButtonB,
        ButtonC
    };

	public virtual void UpdateMessage()
	{
		// A null or empty ID is passed on as null, which makes SetMessage hide the localized text.
		if (m_definition.GetMessageStringID() != null 
			&& m_definition.GetMessageStringID() != string.Empty)
			SetMessage(m_definition.GetMessageStringID(), m_definition.GetExtendedMessage());
		else
			SetMessage(null, m_definition.GetExtendedMessage());
	}

	public virtual void UpdateButtons()
	{
		PTUIDialogDefinition dialogDef = m_definition;
		
		if (null != m_buttonA)
		{
			// Every button is switched off first, so one shown for an earlier definition stays
			// hidden unless the new definition names it too.
			m_buttonA.SetActive(false);
			if (dialogDef.GetButtonAStringID() != null 
				&& dialogDef.GetButtonAStringID() != string.Empty)
				EnableButtonA(dialogDef.GetButtonAStringID());
		}
		
		if (null != m_buttonB)
		{
			m_buttonB.SetActive(false);
			if (dialogDef.GetButtonBStringID() != null 
				&& dialogDef.GetButtonBStringID() != string.Empty)
				EnableButtonB(dialogDef.GetButtonBStringID());
		}

		if (null != m_buttonC)
		{
			m_buttonC.SetActive(false);
			if (dialogDef.GetButtonCStringID() != null 
				&& dialogDef.GetButtonCStringID() != string.Empty)
				EnableButtonC(dialogDef.GetButtonCStringID());
		}
	}

	protected override void Update()
	{
		base.Update();

		// The back button presses only a lone active button. For example, with A and C active the
		// count is 2 and back is ignored here.
		int activeVisibleButtons = 0;
		if (null != m_buttonA && m_buttonA.activeSelf) activeVisibleButtons++;
		if (null != m_buttonB && m_buttonB.activeSelf) activeVisibleButtons++;
		if (null != m_buttonC && m_buttonC.activeSelf) activeVisibleButtons++;
		if( activeVisibleButtons == 1 && Global.BackButtonPressed() )
		{
			if (null != m_buttonA && m_buttonA.activeSelf) PushButtonA();
			else if (null != m_buttonB && m_buttonB.activeSelf) PushButtonB();
			else if (null != m_buttonC && m_buttonC.activeSelf) PushButtonC();
		}
	}

	/////////////////////////////////////////
	// IOWNER
	/////////////////////////////////////////
	public override void Open(PTUIDialogDefinition def)
	{
		m_definition = def;

		// With no title ID, m_title keeps whatever text it already had.
		if (def.GetTitleStringID() != null 
			&& def.GetTitleStringID() != string.Empty)
		{
			m_title.StringID = def.GetTitleStringID();
			m_title.RefreshTextFromStringID();
		}

		UpdateMessage();
		UpdateButtons();
		// This is called last, after the title, message and buttons are filled in.
		Open ();
	}

	/////////////////////////////////////////
	// UI Controls
	/////////////////////////////////////////
	public void PushButtonA()
	{
		SetResult((int)Result.ButtonA);

		// With no definition, the press falls back to the button's own onClick listeners.
		if (null != m_definition)
			m_definition.PressButtonA();
		else 
		{
			UINavButton btn = m_buttonA.GetComponent<UINavButton> ();
			InvokeBtnCallbackIfSafe(btn, "PushButtonA");
		}

		Close ();
	}

	public void PushButtonB()
	{
		SetResult((int)Result.ButtonB);

		if (null != m_definition)
			m_definition.PressButtonB();
		else 
		{
			UINavButton btn = m_buttonB.GetComponent<UINavButton> ();
			InvokeBtnCallbackIfSafe(btn, "PushButtonB");
		}

		Close ();
	}

	public void PushButtonC()
	{
		SetResult((int)Result.ButtonC);

		if (null != m_definition)
			m_definition.PressButtonC();
		else 
		{
			UINavButton btn = m_buttonC.GetComponent<UINavButton> ();
			InvokeBtnCallbackIfSafe(btn, "PushButtonC");
		}

		Close ();
	}

	/// <summary>
	/// A null btn does nothing. Only persistent listeners are matched by method name, so listeners
	/// added at runtime are not counted in the check.
	/// </summary>
	private void InvokeBtnCallbackIfSafe(UINavButton btn, string pushButtonCallbackName)
	{
		if (null != btn)
		{
			// if the btn already has a PushButtonCallback on it then we don't want to do this as the button
			// will anyway invoke that. so just check for any other callback
			bool foundPushButtonCallback = false;
			for (int i = 0; i < btn.onClick.GetPersistentEventCount (); i++) 
			{
				string methodName = btn.onClick.GetPersistentMethodName (i);
				if (methodName.Equals (pushButtonCallbackName)) 
				{
					foundPushButtonCallback = true;
				}
			}

			if(foundPushButtonCallback == false)
			{
				btn.onClick.Invoke ();
			}
		}
	}

	/////////////////////////////////////////
	// Interaction
	/////////////////////////////////////////
	public void EnableButtonA(string strID)
	{
		// This activates the button and points its label at the given string ID, then refreshes
		// the label text.
		m_buttonA.SetActive(true);
		m_buttonAText.StringID = strID;
		m_buttonAText.RefreshTextFromStringID();
	}

	public void EnableButtonB(string strID)
	{
		m_buttonB.SetActive(true);
		m_buttonBText.StringID = strID;
		m_buttonBText.RefreshTextFromStringID();
	}

	public void EnableButtonC(string strID)
	{
		m_buttonC.SetActive(true);
		m_buttonCText.StringID = strID;
		m_buttonCText.RefreshTextFromStringID();
	}

	public virtual void SetMessage(string strID, string extendedMsg)
	{
		if (strID == null)
		{
			// With a null ID the text is cleared, so an extended message alone gets a leading
			// space. For example, "x" becomes " x".
			m_message.enabled = false;
			m_message.TMProObject.text = string.Empty;
		}
		else
		{
			m_message.enabled = true;
			m_message.StringID = strID;
			m_message.RefreshTextFromStringID();
		}

		if (extendedMsg != null)
		{
			// The extended text follows the localized text after one space. For example, "Saved"
			// and "3 items" give "Saved 3 items".
			m_message.TMProObject.text = m_message.TMProObject.text + " " + extendedMsg;
		}
	}
}
