/*
 * A bar that shows soft, hard and valour-medal currency, star and patrol medal counts, and shop,
 * VIP, integrity and options buttons. Awake hides the bar and records its rest position, so
 * nothing appears until Show. Show and Hide only set a target; Update fades toward it, slides the
 * bar in from 150 units above, and deactivates the object once the fade reaches zero. Each visible
 * frame, every displayed currency counts toward either the live player balance or, while that
 * currency is locked, a frozen snapshot. LockDisplay and the push/pop pair manage the locks, and
 * RevealCurrency raises a snapshot.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UICurrencyBar : MonoBehaviour
{
    // UI elements...
    public UIPlayerLevelDisplay m_playerLevelDisplay;
    public TMPro.TextMeshProUGUI m_hardCurrencyValue;
    public TMPro.TextMeshProUGUI m_softCurrencyValue;
    public TMPro.TextMeshProUGUI m_valourMedalCurrencyValue;
    public TMPro.TextMeshProUGUI m_starCountValue;
    public TMPro.TextMeshProUGUI m_patrolCountValue;
    public GameObject m_currencyPanelAlignObj;
    public float m_currencyPanel43Scale = 0.9f;
    /// <summary>
    /// This array is indexed by the digit count of the displayed soft currency, clamped to the last
    /// entry. Element 0 is the base x that scaled offsets are measured from.
    /// </summary>
    public float[] m_currencyAlignXFromNumOreDigits; // number of digits => x-alignment
    public PTUIScreenButton m_shopButton;
    public UnityEngine.UI.Image m_shopButtonGlow;
    public PTUIScreenButton m_VIPButton;
    public PTUIScreenButton m_IntegrityButton;
    public PTUIScreenButton m_OptionsButton;

    public RectTransform m_leftPanelOriginTransform;
    public RectTransform m_mainBarSectionTransform;
    public int m_leftSectionWidth;
    public int m_leftSectionWidthWithoutOptionsButton;

    // Raw values and "visible" values, for animating counting...
    int m_softCurrency = -1;
    int m_hardCurrency = -1;
    int m_valourMedalCurrency = -1;
    /// <summary>
    /// These snapshots are shown while the matching currency is locked. UpdateCurrencyToDisplay
    /// sets them and RevealCurrency raises them.
    /// </summary>
    int m_softCurrencyToDisplay = -1;
    int m_hardCurrencyToDisplay = -1;
    int m_valourMedalCurrencyToDisplay = -1;

    float m_fAspect;
    float m_fFade;                      // for 0-1 UI fade
    float m_fFadeSpeed = 4.0f;
    bool m_bVisible;                    // simple visibility flag...
    bool m_optionsButtonVisible = true;
    /// <summary>
    /// While this flag is true, CountTowards jumps straight to the target. It starts true and Hide
    /// sets it; the end of every Update clears it. So only the first frame after startup or a Hide
    /// snaps values; later frames count.
    /// </summary>
    bool m_bDontAnimateValues = true;
    Vector3 m_vInitialPos;              // initial local position...
    float m_glowTimer;
    /// <summary>
    /// When false, SetButtonsEnabled leaves the integrity button untouched.
    /// </summary>
    bool m_structuralIntegrityEnabled = true;

    /// <summary>
    /// m_prevLockedState holds the flags UpdateCurrencyToDisplay last acted on, so a snapshot is
    /// taken only when a flag switches to locked.
    /// </summary>
    CurrencyBarLockedState m_prevLockedState = new CurrencyBarLockedState();
    CurrencyBarLockedState m_lockedState = new CurrencyBarLockedState();
    /// <summary>
    /// PushLockedState stores the live object here and continues with a copy, so later LockDisplay
    /// calls edit the copy. PopLockedState then restores the stored flags.
    /// </summary>
    Stack<CurrencyBarLockedState> m_lockedStateStack = new Stack<CurrencyBarLockedState>();

    void Awake()
    {
        // Each Awake overwrites s_Instance, so GetInstance returns the bar that woke most
        // recently.
        s_Instance = this;
        gameObject.SetActive(false);
        m_vInitialPos = transform.localPosition;
    }

    public static UICurrencyBar GetInstance()
    {
        return s_Instance;
    }

    static UICurrencyBar s_Instance = null;




    public void SetShopButtonEnabled( bool enabled )
    {
        m_shopButton.SetInteractable(enabled);
        m_shopButtonGlow.enabled = enabled;
    }

    public void SetButtonsEnabled(bool enabled)
    {
        SetShopButtonEnabled(enabled);

        m_VIPButton.SetInteractable(enabled);
        if (m_structuralIntegrityEnabled)
            m_IntegrityButton.SetInteractable(enabled);

        m_OptionsButton.SetInteractable(enabled);
    }

    public void SetStructuralIntegrityEnabled(bool enabled)
    {
        m_structuralIntegrityEnabled = enabled;
        m_IntegrityButton.SetInteractable(m_structuralIntegrityEnabled);
    }

    public void SetOptionsButtonVisible(bool visible)
    {
        m_OptionsButton.gameObject.SetActive(visible);

        // Worked example: with m_leftSectionWidth 300 and m_leftSectionWidthWithoutOptionsButton
        // 220, hiding the button sets offsetMin.x to 220 and moves the left panel to x = -80.
        // Showing the button restores 300 and 0.
        Vector3 panelTransform = m_leftPanelOriginTransform.anchoredPosition;
        Vector2 mainBarOffset = m_mainBarSectionTransform.offsetMin;
        if (visible)
        {
            mainBarOffset.x = m_leftSectionWidth;
            panelTransform.x = 0;
        }
        else
        {
            mainBarOffset.x = m_leftSectionWidthWithoutOptionsButton;
            panelTransform.x = -(m_leftSectionWidth - m_leftSectionWidthWithoutOptionsButton);
        }
        m_mainBarSectionTransform.offsetMin = mainBarOffset;
        m_leftPanelOriginTransform.anchoredPosition = panelTransform;
    }


    public void Show()
    {
        gameObject.SetActive(true);
        m_bVisible = true;
        RefreshMedals();
    }

    /// <summary>
    /// A non-immediate hide only clears m_bVisible; Update then fades out and deactivates the
    /// object when the fade reaches 0.
    /// </summary>
    public void Hide(bool bImmediate = false)
    {
        m_bVisible = false;
        m_bDontAnimateValues = true;

        if (bImmediate)
        {
            gameObject.SetActive(false);
            m_fFade = 0.0f;
        }
    }

    public void Update()
    {
        float fTimeStep = RealTime.deltaTime;

        // At m_fFadeSpeed 4, a full fade from 0 to 1, or back, takes 0.25 seconds of RealTime.
        if (m_bVisible)
            m_fFade = Mathf.Min(1.0f, m_fFade + fTimeStep * m_fFadeSpeed);
        else
        {
            m_fFade = Mathf.Max(0.0f, m_fFade - fTimeStep * m_fFadeSpeed);
            if (m_fFade <= 0.0f)
                gameObject.SetActive(false);
        }

        if (m_fFade > 0.0f)
        {
            // The options button is visible only while FrontEnd has an instance. Comparing with
            // the cached flag means the layout is redone only when that changes.
            bool mainMenuVisible = FrontEnd.GetInstance() != null;
            if (m_optionsButtonVisible != mainMenuVisible)
            {
                m_optionsButtonVisible = mainMenuVisible;
                SetOptionsButtonVisible(mainMenuVisible);
            }

            // An aspect below 1.5, such as 4:3 at 1.33, uses m_currencyPanel43Scale; 16:9 at 1.78
            // uses 1. m_fAspect starts at 0, so the first visible frame always applies a scale.
            float aspect = (float)Screen.width / (float)Screen.height;
            if (aspect != m_fAspect)
            {
                m_fAspect = aspect;

                float scale = (m_fAspect < 1.5f) ? m_currencyPanel43Scale : 1.0f;
                m_currencyPanelAlignObj.transform.localScale = new Vector3( scale, scale, scale );
            }

            // Position update...
            Vector3 vNewPos = m_vInitialPos;
            // At fade 0 the bar sits 150 units above its rest position, and at fade 1 it is
            // exactly at rest; PTMath.EaseIn shapes the ramp between.
            vNewPos.y += Mathf.Lerp(150.0f, 0.0f, PTMath.EaseIn(m_fFade));
            if (transform.localPosition != vNewPos)
                transform.localPosition = vNewPos;

            // Currency values...
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            // A locked currency shows its snapshot instead of the live balance, so later purchases
            // or rewards do not appear until it is unlocked or revealed.
            int softCurrencyToDisplay = m_lockedState.softCurrencyLocked ? m_softCurrencyToDisplay : playerData.GetCurrency(ECurrencyType.Soft);
            int hardCurrencyToDisplay = m_lockedState.hardCurrencyLocked ? m_hardCurrencyToDisplay : playerData.GetCurrency(ECurrencyType.Hard);
            int valourMedalCurrencyToDisplay = m_lockedState.valourMedalCurrencyLocked ? m_valourMedalCurrencyToDisplay : playerData.GetCurrency(ECurrencyType.ValourMedal);
            if (softCurrencyToDisplay != m_softCurrency)
            {
                m_softCurrency = CountTowards(m_softCurrency, softCurrencyToDisplay);
                m_softCurrencyValue.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_softCurrency);

                // Resize & move currency panel align object to help it fit...
                int digitId = Mathf.Min(m_softCurrency.ToString().Length, m_currencyAlignXFromNumOreDigits.Length - 1);
                float alignX = m_currencyAlignXFromNumOreDigits[digitId];
                Vector3 alignPos = m_currencyPanelAlignObj.transform.localPosition;
                alignPos.x = m_currencyAlignXFromNumOreDigits[0] + (alignX - m_currencyAlignXFromNumOreDigits[0]) * m_currencyPanelAlignObj.transform.localScale.x;
                m_currencyPanelAlignObj.transform.localPosition = alignPos;

            }
            if (hardCurrencyToDisplay != m_hardCurrency)
            {
                m_hardCurrency = CountTowards(m_hardCurrency, hardCurrencyToDisplay);
                m_hardCurrencyValue.text = GameText.GetCurrencyString(ECurrencyType.Hard, m_hardCurrency);
            }
            if (valourMedalCurrencyToDisplay != m_valourMedalCurrency)
            {
                m_valourMedalCurrency = CountTowards(m_valourMedalCurrency, valourMedalCurrencyToDisplay);
                m_valourMedalCurrencyValue.text = GameText.GetCurrencyString(ECurrencyType.ValourMedal, m_valourMedalCurrency);
            }

            // The timer wraps every second. The sine maps it to alpha 0.5 at 0 s, 1 at 0.25 s, 0.5
            // at 0.5 s, and 0 at 0.75 s, a one-second pulse.
            m_glowTimer += RealTime.deltaTime;
            if (m_glowTimer > 1.0f)
                m_glowTimer = 0.0f;
            float fGlowAlpha = Mathf.Sin(m_glowTimer * Mathf.PI * 2.0f)*0.5f+0.5f;
            Color col = m_shopButtonGlow.color;
            col.a = fGlowAlpha;
            m_shopButtonGlow.color = col;
        }

        m_bDontAnimateValues = false;
    }

    /// <summary>
    /// The speed is five times the remaining gap per second, but at least 150. Each call moves by
    /// at least 1 and never past the target. Example: from 0 to 1000 with deltaTime 0.02 gives
    /// v=5000 and a move of 100. A gap of 10 gives v=150, fMove=3, and a move of 3.
    /// </summary>
    int CountTowards(int iCurr, int iTarget)
    {
        if (m_bDontAnimateValues)
        {
            return (iTarget);
        }

        int idif = iTarget - iCurr;
        float v = Mathf.Abs((float)idif) * 5.0f;
        if (v < 150.0f)
            v = 150.0f;
        float fMove = (v) * RealTime.deltaTime;

        if (idif < 0)
        {
            // Decreasing values mirror the increasing case: a step of at least -1, clamped so the
            // value never drops below the target.
            int imove = Mathf.Min(-1, (int)(-fMove));
            return Mathf.Max(iCurr + imove, iTarget);
        }

        int iMove = Mathf.Max(1, (int)(fMove));
        return Mathf.Min(iCurr + iMove, iTarget);
    }



    public void RefreshMedals()
    {
        // Show calls this method; otherwise the star and patrol texts only change when it is
        // called explicitly.
        int nStars = GameDataUnlocking.GetCurrentTotalStars();
        int nPatrolMedals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        m_starCountValue.text = String.Format(GameText.Get("STR_STAR_MEDALS_X"), nStars);
        m_patrolCountValue.text = String.Format(GameText.Get("STR_PATROL_MEDALS_X"), nPatrolMedals);
    }

    /// <summary>
    /// LockDisplay sets only the soft, hard and XP flags; the valour-medal lock keeps its value.
    /// Newly locked currencies are snapshotted right away.
    /// </summary>
    public void LockDisplay(bool softCurrency, bool hardCurrency, bool xpBar = false)
    {
        m_lockedState.softCurrencyLocked = softCurrency;
        m_lockedState.hardCurrencyLocked = hardCurrency;
        m_lockedState.xpBarLocked = xpBar;

        m_playerLevelDisplay.SetLocked(xpBar);

        UpdateCurrencyToDisplay();
    }

    public void PushLockedState()
    {
        m_lockedStateStack.Push(m_lockedState);
        // The copy starts with the same flags, so pushing alone changes nothing shown; it only
        // saves a state that PopLockedState can return to.
        m_lockedState = new CurrencyBarLockedState(m_lockedState);

        UpdateCurrencyToDisplay();
    }

    public void PopLockedState()
    {
        // Popping an empty stack keeps the current flags; only a successful pop resyncs the XP bar
        // lock.
        if (m_lockedStateStack.Count > 0)
        {
            m_lockedState = m_lockedStateStack.Pop();

            m_playerLevelDisplay.SetLocked(m_lockedState.xpBarLocked);
        }

        UpdateCurrencyToDisplay();
    }

    /// <summary>
    /// A snapshot is taken from the live balance only on a switch from unlocked to locked. A switch
    /// back just updates the previous flag, and Update then reads the live balance again.
    /// </summary>
    void UpdateCurrencyToDisplay()
    {
        if (m_prevLockedState.softCurrencyLocked != m_lockedState.softCurrencyLocked)
        {
            m_prevLockedState.softCurrencyLocked = m_lockedState.softCurrencyLocked;

            if (m_lockedState.softCurrencyLocked)
            {
                GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
                m_softCurrencyToDisplay = playerData.GetCurrency(ECurrencyType.Soft);
            }
        }

        if (m_prevLockedState.hardCurrencyLocked != m_lockedState.hardCurrencyLocked)
        {
            m_prevLockedState.hardCurrencyLocked = m_lockedState.hardCurrencyLocked;

            if (m_lockedState.hardCurrencyLocked)
            {
                GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
                m_hardCurrencyToDisplay = playerData.GetCurrency(ECurrencyType.Hard);
            }
        }

        if (m_prevLockedState.valourMedalCurrencyLocked != m_lockedState.valourMedalCurrencyLocked)
        {
            m_prevLockedState.valourMedalCurrencyLocked = m_lockedState.valourMedalCurrencyLocked;

            if (m_lockedState.valourMedalCurrencyLocked)
            {
                GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
                m_valourMedalCurrencyToDisplay = playerData.GetCurrency(ECurrencyType.ValourMedal);
            }
        }
    }

    /// <summary>
    /// This raises the locked snapshot by count but caps it at the live balance. Example: snapshot
    /// 100, live 150, count 80 gives 150. Update ignores the snapshot while the currency is
    /// unlocked.
    /// </summary>
    public void RevealCurrency(ECurrencyType curType, int count)
    {
        if (curType == ECurrencyType.Soft)
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            m_softCurrencyToDisplay = Mathf.Min(m_softCurrencyToDisplay + count, playerData.GetCurrency(ECurrencyType.Soft));
        }
        else if (curType == ECurrencyType.Hard)
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            m_hardCurrencyToDisplay = Mathf.Min(m_hardCurrencyToDisplay + count, playerData.GetCurrency(ECurrencyType.Hard));
        }
        else if (curType == ECurrencyType.ValourMedal)
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            m_valourMedalCurrencyToDisplay = Mathf.Min(m_valourMedalCurrencyToDisplay + count, playerData.GetCurrency(ECurrencyType.ValourMedal));
        }
    }

    /// <summary>
    /// The target is a point 32 local units right of the currency text's pivot, converted to world
    /// space. Any other currency type uses the valour-medal text.
    /// </summary>
    public Vector3 GetCurrencySpewDestination(ECurrencyType type)
    {
        const float kDstPointDistFromText = 32.0f;
        if (type == ECurrencyType.Hard)
        {
            return m_hardCurrencyValue.transform.TransformPoint(new Vector3(kDstPointDistFromText, 0.0f, 0.0f));
        }
        else if (type == ECurrencyType.Soft)
        {
            return m_softCurrencyValue.transform.TransformPoint(new Vector3(kDstPointDistFromText, 0.0f, 0.0f));
        }
        else if (type == ECurrencyType.ValourMedal)
        {
            return m_valourMedalCurrencyValue.transform.TransformPoint(new Vector3(kDstPointDistFromText, 0.0f, 0.0f));
        }
        else
        {
            return m_valourMedalCurrencyValue.transform.TransformPoint(new Vector3(kDstPointDistFromText, 0.0f, 0.0f));
        }
    }
}


/// <summary>
/// A plain set of lock flags. The copy constructor lets PushLockedState keep the saved object
/// separate from the one being edited.
/// </summary>
class CurrencyBarLockedState
{
    public bool softCurrencyLocked;
    public bool hardCurrencyLocked;
    public bool valourMedalCurrencyLocked;
    public bool xpBarLocked;

    public CurrencyBarLockedState()
    {
        this.softCurrencyLocked = false;
        this.hardCurrencyLocked = false;
        this.valourMedalCurrencyLocked = false;
        this.xpBarLocked = false;
    }

    public CurrencyBarLockedState(CurrencyBarLockedState src)
    {
        this.softCurrencyLocked = src.softCurrencyLocked;
        this.hardCurrencyLocked = src.hardCurrencyLocked;
        this.valourMedalCurrencyLocked = src.valourMedalCurrencyLocked;
        this.xpBarLocked = src.xpBarLocked;
    }
}
