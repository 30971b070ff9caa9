using System; // needed to implement IComparable
using System.Collections;
using UnityEngine;

// This class is intended to be part of a more flexible container for "Recommended Activities"
// The controlled object is typically a button, but may be any gameobject, which is toggled on & off
public abstract class PTRecommendedActivityBase : MonoBehaviour, IComparable
{
	public enum eMoveToPosition
	{
		CENTRE,
		LEFT,
		RIGHT
	}
	
	protected PTRecommendedActivityHolder m_ActivityHolder = null;
	
	// ---------------------------------------------------------
	// Fields
	
	[Header("Context")]
	[Tooltip("Specify the game object you want to show / hide here. If null then it will use the game object the script is attached to")]
	[SerializeField]
	protected GameObject m_ControlledObject; // Use to toggle show / hide

	[SerializeField]
	protected bool m_CarouselBlocker = false;	// If this is 'in' the rail, does it cause the next item to be hidden?
	
	[SerializeField]
	protected bool m_ShowHighlight = false; 	// Direct control over whether the UI highlight strobes - used for when "new" items rotate in - or more important ones for the collector.

	[SerializeField]
	protected int m_unlockAfterIntervention;

	[SerializeField]
	[Tooltip("Use to avoid clashing with interventions which trigger with game features.")]
	protected eArbitraryProgressCondition [] m_hideIfConditionIsMet; // Makes sure that intervention activities are not shown along side feature unlock activities
	
	
	[Header("Priority")]
	[SerializeField]
	private bool m_MustShow;		// Use if a particular activity must be shown
	
	[Header("Display Logic")]	
	[SerializeField]
	protected string m_unlockWithMission = string.Empty;
	[SerializeField]
	protected int m_StandardPriority = 50;  // Could be overidden during game data lookup
	
	protected int m_CurrentPriority = 50;
	
	// These are cached values for optimisation
	private Transform m_Transform;
	private RectTransform m_RectTransform;
	private Vector3  m_OriginalPosition = Vector3.zero;
	private Vector3  m_LeftBound = Vector3.zero;
	private Vector3  m_RightBound = Vector3.zero;
	private float m_Width = 0.0f;
	
	protected bool m_initialised = false;

	// Abstract methods
	protected abstract  bool CheckWantsToBeShown();
	public abstract  void ActivitySelected();

	public void InitIfRequired()
	{
		// Runs once; positions and bounds are cached from the first call, so moving the object
		// before this call shifts its centre.
		if(m_initialised)
		{
			return;	
		}
		
		if(m_ControlledObject == null)
		{
			m_ControlledObject = gameObject;
		}
		
		m_Transform = m_ControlledObject.transform;
		
		if(m_Transform!=null)
		{
			m_OriginalPosition = m_Transform.localPosition;
		}
		
		m_RectTransform = m_ControlledObject.GetComponent<RectTransform>();

		if(m_RectTransform!=null)
		{
			m_Width = m_RectTransform.rect.width;

			// Left and right slots sit exactly one item width away, e.g. a 300 wide rect gives
			// offsets of -300 and +300 on x.
			m_LeftBound = new Vector3(-m_Width, 0,0);
			m_RightBound = new Vector3(m_Width, 0,0);
		}
		
		
		m_initialised = true;
	}


	// ---------------------------------------------------------
	// Allow caching to sort
	private class SortByPriorityHelper : IComparer 
	{
	     int IComparer.Compare( object a, object b ) 
	    {
			int priorityA = ((PTRecommendedActivityBase)a).GetPriority();
			int priorityB = ((PTRecommendedActivityBase)b).GetPriority();

			// Ascending order: lower priority numbers come first in a sorted list.
			if (priorityA > priorityB)
			{
				return 1;
			}
			if (priorityA < priorityB)
			{
				return -1;
			}
			return 0;
	     }
	}
	
	// Could use parameters to vary the ordering further - e.g. player history, need, attention etc
	public static IComparer SortByPriority()
	{
		return (IComparer) new SortByPriorityHelper();
	}
	
	/// <summary>
	/// Same ordering as SortByPriorityHelper, so sorting with or without the comparer gives the
	/// same result.
	/// </summary>
	int IComparable.CompareTo(object obj)
	{
		int priority = GetPriority();
		int otherPriority = ((PTRecommendedActivityBase)obj).GetPriority();

		if (priority > otherPriority)
		{
			return 1;
		}
		if (priority < otherPriority)
		{
			return -1;
		}
		return 0;
	}

	// Allow class to refresh until we invent a proper method
	public virtual void Refresh()
	{
		
	}
	
	// Attempts to rationalise the logic required for
	// handling different potential "Activities" you can be directed towards
	// Examples might be challenges, interventions, following up on "unlocks" etc
	// Children can override to perform setup actions once they decide to show themselves
	// i.e. once their conditions (CheckWantsToBeShown) are met.
	protected virtual void OnAboutToShow()
	{
		// By default we don't have to do anything
	}
	
	// Children can override this if they can play with their display priority
	public virtual void CalculatePriority()
	{
		m_CurrentPriority = m_StandardPriority;
	}

	// Allow override as some have their name derived from elsewhere e.g. persistent like ids from game data
	public virtual string GetAnalyticsName()
	{
		// Requires m_ControlledObject, so call InitIfRequired first when it was left empty in the
		// inspector.
		return m_ControlledObject.name;
	}
	
	public void SetActivityHolder( PTRecommendedActivityHolder holder )
	{
		m_ActivityHolder = holder;
	}
	
	public bool GetMustShow()
	{
		return m_MustShow;
	}

	public bool GetIsBlocker()
	{
		return m_CarouselBlocker;	
	}
	
	public bool GetShouldHighlight()
	{
		return m_ShowHighlight;
	}
	
	public int GetPriority()
	{
		// This accessor could do other logic to make sure that standard activities don't get stuck behind no longer useful promoted ones
		// e.g. a challenge which has had its time
		return (m_MustShow == true ) ? -1 : m_CurrentPriority;
	}

	public bool ActivityWantsToBeShown()
	{
		if(!string.IsNullOrEmpty(m_unlockWithMission))
		{
			// Mission ids are looked up in upper case; an unknown id does not block the activity,
			// only a known locked level does.
			GameDataLevel gdl = GameData.GetInstance().GetLevelByID(m_unlockWithMission.ToUpper());
			if(gdl!=null)
			{
				if(!gdl.GetUnlocked())
				{
					return false;
				}				
			}
		}

		if( m_unlockAfterIntervention > 0 )
		{
			PTUIIIntervention intervention = PTInterventionSystem.GetInterventionData().GetInterventionBySaveID( m_unlockAfterIntervention );
			// An intervention save id that can't be found does not block showing; only a found,
			// incomplete intervention does.
			if( intervention != null && intervention.IsCompleted() == false )
			{
				return false;
			}
		}

		// Any listed condition that is currently pending hides the activity; None and NOT_IN_USE
		// are ignored.
		foreach (eArbitraryProgressCondition condition in m_hideIfConditionIsMet)
		{
			switch (condition)
			{
				case eArbitraryProgressCondition.ChapterGateInterventionPending :
					if (HackyInterventionHelper.IsChapterGateInterventionPending()) return false;
					break;
				case eArbitraryProgressCondition.ObjectivesIntroInterventionPending :
					if (HackyInterventionHelper.IsObjectivesMapInterventionPending()) return false;
					break;
				case eArbitraryProgressCondition.PatrolsIntroInterventionPending :
					if (HackyInterventionHelper.IsPatrolsMapInterventionPending()) return false;
					break;
				default:
					break;
			}
		}

		// The subclass check runs only after every shared unlock rule has passed.
		return CheckWantsToBeShown();
	}
	
	protected bool FeatureWasJustUnlocked( GameData.FeatureAccess feature )
	{
		int unlockedAtLevel = GameData.GetInstance().GetFeatureUnlockAt(feature);
		bool wasJustUnlocked = false;
		// True only on the update where the feature's unlock level first becomes unlocked, not on
		// later checks.
		bool hasCurrentlyBeenUnlocked = GameDataUnlocking.GetLevelUnlocked(unlockedAtLevel, ref wasJustUnlocked);
		return hasCurrentlyBeenUnlocked && wasJustUnlocked;
	}
	
	public void HideActivity()
	{
		// Make sure the object isn't already hidden, because careers unlocks were triggering events etc
		if( m_ControlledObject != null && m_ControlledObject.activeSelf)
		{
			m_ControlledObject.SetActive(false);	
		}
	}

	public void ShowActivity(bool setup = true)
	{
		// Make sure the object isn't already shown, because careers unlocks were triggering events etc
		if( m_ControlledObject != null && !m_ControlledObject.activeSelf)
		{
			m_ControlledObject.SetActive(true);
			
			// OnAboutToShow runs only on a real hidden-to-shown change, never when the object was
			// already active.
			if(setup)
			{
				OnAboutToShow();
			}
		}
	}
	
	public void SetToPosition(eMoveToPosition setPos)
	{
		if(m_Transform==null)
		{
			return;	
		}
		
		switch(setPos)
		{
		case eMoveToPosition.CENTRE : 
			{
				m_Transform.localPosition = m_OriginalPosition;
			}
			break;
		case eMoveToPosition.LEFT : 
			{
				Vector3 despatchPos = m_OriginalPosition + m_LeftBound;
				m_Transform.localPosition = despatchPos;	
			}
			break;
		case eMoveToPosition.RIGHT : 
			{
				Vector3 despatchPos = m_OriginalPosition + m_RightBound;
				m_Transform.localPosition = despatchPos;	
			}
			break;
		}
		
	}
	
	public void MoveBy(Vector3 direction)
	{
		if(m_Transform==null)
		{
			return;	
		}
		
		Vector3 newPos = m_Transform.localPosition + direction;
		m_Transform.localPosition = newPos;	
	}
	
	// Helper method
	public void MoveToFraction(eMoveToPosition from, eMoveToPosition to, float progress, float extraPadding = 0)
	{
		if(m_Transform==null)
		{
			return;	
		}
		
		// Progress outside 0 to 1 is clamped, so overshooting the animation time leaves the item
		// at its end slot.
		progress = Mathf.Clamp01(progress);
		
		Vector3 delta = Vector3.zero;
		Vector3 fromPos = Vector3.zero;
		Vector3 toPos = Vector3.zero;

		switch(from)
		{
			case eMoveToPosition.CENTRE : 
			{
				fromPos = Vector3.zero;	
			}
			break;
			case eMoveToPosition.LEFT :
			{
				// Padding pushes the off-screen slots further out, e.g. width 300 and padding 20
				// gives -320 on the left.
				fromPos = m_LeftBound - new Vector3(extraPadding,0,0);	
			} 
			break;
			case eMoveToPosition.RIGHT :
			{
				fromPos = m_RightBound + new Vector3(extraPadding,0,0); 	
			}
			break;
		}

		switch(to)
		{
			case eMoveToPosition.CENTRE : 
			{
				toPos = Vector3.zero;
			}
			break;
			case eMoveToPosition.LEFT :
			{
				toPos = m_LeftBound - new Vector3(extraPadding,0,0);	
			} 
			break;
			case eMoveToPosition.RIGHT :
			{
				toPos = m_RightBound + new Vector3(extraPadding,0,0); 	
			}
			break;		
		}
		
		delta = Vector3.Lerp(fromPos,toPos, progress);			
		// Offsets are relative to the cached original position, so CENTRE always returns to where
		// the item started.
		m_Transform.localPosition = m_OriginalPosition + delta;	
	}
	
	
	
	public void MoveToPosition(float relativePosition)
	{
		if(m_Transform==null)
		{
			return;	
		}
		
		// The value is an x offset from the original position, not an absolute coordinate.
		m_Transform.localPosition = m_OriginalPosition + new Vector3(relativePosition,0,0);	
	}
	
	public string FriendlyName()
	{
		return (m_ControlledObject==null) ? "not yet known" : m_ControlledObject.name;
	}

	public enum eArbitraryProgressCondition
	{
		None = 0,
		NOT_IN_USE = 1,
		ChapterGateInterventionPending = 2,
		PatrolsIntroInterventionPending = 3,
		ObjectivesIntroInterventionPending = 4
	}
}
