/*
 * Builds one section of a patrol route. Init activates the object and picks a gameplay variant and
 * its start spline. Outside test mode, it also starts a coroutine that loads the environment scene
 * additively. That coroutine sends the loaded module's geometry to the manager for static
 * batching, assigns lightmaps, moves the module under this object and lines it up with the
 * previous section's exit. IsDoneLoading stays false until all of that is finished, so callers
 * should poll it before using the section.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PatrolSection : MonoBehaviour 
{
	static int s_sectionIndex = 0;

	GameSpline m_chosenSpline = null;
    PatrolGamePlay m_chosenGameplay = null;
	PatrolSection m_previousSection = null;

	bool m_isDoneLoading = false;
	int m_amountOfTimesUsed = 0;

	public int AmountOfTimesUsed
	{
		get { return m_amountOfTimesUsed; }
		set { m_amountOfTimesUsed = value; }
	}

	[SerializeField]
	public List<PatrolGamePlay> m_gameplayVariants = new List<PatrolGamePlay>();

	[SerializeField]
	private string m_environmentScene = string.Empty;

	public GameSpline Spline
	{
		get { return m_chosenSpline; }
	}

    public PatrolGamePlay GameplayVariant
    {
        get { return m_chosenGameplay; }
    }

	public string EnvScene
	{
		get { return m_environmentScene; }
	}

	public bool IsDoneLoading
	{
		get { return m_isDoneLoading; }
	}

    /// <summary>
    /// A null previousSection means no alignment is done. In test mode the random pick and the
    /// scene load are skipped: the first variant already active is taken and loading is marked done
    /// at once.
    /// </summary>
    public void Init(PatrolSection previousSection = null, bool testMode = false)
    {
		gameObject.SetActive(true);
		m_previousSection = previousSection;
		m_isDoneLoading = false;

        if (!testMode)
        {
            // first get the random gameplay
            PatrolGamePlay desiredPatrolGameplay = PatrolManager.GetInstance().GetRandomGameplay(m_environmentScene);

            // now find it in the gameplay variants list
            foreach (PatrolGamePlay variant in m_gameplayVariants)
            {
                // Variants are matched by their ToString text, so the manager's result does not
                // need to be the same instance as an entry in this list.
                if (variant.ToString() == desiredPatrolGameplay.ToString())
                {
                    m_chosenGameplay = variant;
                    break;
                }
            }

            m_chosenSpline = m_chosenGameplay.StartSpline;
            m_chosenGameplay.gameObject.SetActive(true);

            // m_isDoneLoading stays false until this coroutine reaches its end, which is several
            // frames later at the earliest.
            StartCoroutine("LoadEnvironment");

            s_sectionIndex++;
        }
        else
        {
            foreach (PatrolGamePlay variant in m_gameplayVariants)
            {
                if (variant.gameObject.activeSelf)
                {
                    m_chosenGameplay = variant;
                    m_chosenSpline = m_chosenGameplay.StartSpline;
                    m_isDoneLoading = true;
                    return;
                }
            }
        }
	}

    IEnumerator LoadEnvironment()
	{
        // load the environment scene
		AsyncOperation levelLoader = SceneManager.LoadSceneAsync(m_environmentScene, LoadSceneMode.Additive);

		// wait until scene is done loading
		while(!levelLoader.isDone)
		{
			yield return null;
		}

        // get the module
		GameObject tileNode = null;
		while(tileNode == null)
		{
            // This polls each frame for the tagged module, and it yields even after finding it, so
            // at least one more frame passes.
            tileNode = GameObject.FindGameObjectWithTag("PatrolModule");
            yield return null;
		}

        // add environment geometry to static batching
		foreach (Transform child in tileNode.transform)
		{
            // Children that carry AttackableSceneryItem are left out of static batching.
            if (child.gameObject.GetComponent<AttackableSceneryItem>() == null)
            {
                CheckChildrenAreNotBatchingStatic(child.gameObject);
                PatrolManager.GetInstance().AddForStaticBatching(child.gameObject);
            }
		}

        bool hasPreviousSection = m_previousSection != null;
        LightmapTransferApply.AssignLightmaps(m_environmentScene, hasPreviousSection);

        // after lighting is sorted, change the parent to this and change tag
		tileNode.transform.parent = gameObject.transform;
		// Clearing the tag stops a later section's FindGameObjectWithTag from finding this module
		// instead of its own.
		tileNode.tag = "Untagged";

        if (hasPreviousSection)
		{
			// re-orient ourselves to align with the exit current tunnel
			GameObject sectionExitPoint = m_previousSection.GameplayVariant.ExitMarker;
            GameObject thisSectionEntrance = GameplayVariant.EntranceMarker;

			Vector3 currentSectionExit_FwdNormalized = sectionExitPoint.transform.forward.normalized;
            Vector3 thisSectionEntrance_FwdNormalized = thisSectionEntrance.transform.forward.normalized;

			float correctionRotation = Vector3.Angle(currentSectionExit_FwdNormalized, thisSectionEntrance_FwdNormalized);
			// Vector3.Angle is unsigned (0 to 180), so the sign comes from the dot product with
			// the exit's right vector. For example, if the entrance faces along the exit's right,
			// the angle is 90 and the dot is 1, so the section turns by -90.
			float rotationDirection = -Mathf.Sign(Vector3.Dot(thisSectionEntrance_FwdNormalized, sectionExitPoint.transform.right));

			transform.Rotate(transform.up,  correctionRotation * rotationDirection);

            // Positions are read after the rotation because rotating moves the entrance marker.
            Vector3 sectionExit_Pos = sectionExitPoint.transform.position;
            Vector3 sNewSectionEntrPos = thisSectionEntrance.transform.position;
			Vector3 positionDifference =  sectionExit_Pos - sNewSectionEntrPos;

			// The shift puts the entrance on the exit. An exit at (0,0,50) and an entrance at
			// (0,0,10) move the section by (0,0,40).
			transform.position += positionDifference;
        }
		// This is set only after alignment, so a caller that sees true can use the final
		// placement.
		m_isDoneLoading = true;
	}

	/// <summary>
	/// Every child renderer gets exactly this lightmap index, and nothing happens when there are
	/// none.
	/// </summary>
	void OffsetRendererLightMaps(int offset)
	{
		Renderer[] allChildRenderers = GetComponentsInChildren<Renderer>();
        if (allChildRenderers.Length > 0) {
            for (int i = 0; i < allChildRenderers.Length; i++)
            {
                allChildRenderers[i].lightmapIndex = offset;
            }
        }
    }

    void CheckChildrenAreNotBatchingStatic(GameObject go)
    {
    }
}
