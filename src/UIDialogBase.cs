/*
 * Holds two components. One returns serialized dialog definitions by array index. The other is a
 * base dialog that activates on Open, deactivates on Close and tracks an integer result. Open sets
 * the result to -1, and subclasses set it through SetResult.
 */
using UnityEngine;

public class PTUIDefaultDialogDefinitionsList : MonoBehaviour
{
    [SerializeField]
    PTUIDialogDefinition[] m_dialogDefinitionList;

    public PTUIDialogDefinition GetDefinition(int index)
    {
        // The index isn't checked, so a value outside the array throws IndexOutOfRangeException.
        return m_dialogDefinitionList[index];
    }
}

public class PTUIDialogBase : MonoBehaviour
{
	private bool m_open = false;

    private int m_result;

	public bool IsOpen()
	{
		return m_open;
	}

    /// <summary>
    /// The base class ignores the definition and only opens.
    /// </summary>
    public virtual void Open(PTUIDialogDefinition def)
    {
        Open();
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);

        m_open = true;
        // The result stays -1 until a subclass calls SetResult.
        m_result = -1;
    }

    protected virtual void Update()
    {
        if(m_open == true)
        {
           
        }
    }

    public virtual void Close()
    {
        // The result isn't cleared here, so GetResult still returns it after the dialog closes.
        m_open = false;
        gameObject.SetActive(false);
    }

    protected void SetResult(int result)
    {
        m_result = result;
    }

    public int GetResult()
    {
        return m_result;
    }
}
