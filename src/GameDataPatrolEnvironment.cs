/*
 * Holds one patrol environment's scene, loading image, descriptions and post-effects id, read from
 * XML or passed in directly. It also holds the environment's index in the list and a used flag
 * that patrols set when they pick it and clear when they retire it.
 */
using UnityEngine;

using System.Text;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;

public class GameDataPatrolEnvironment
{
	/// <summary>
	/// Missing XML elements become empty strings, and the used flag starts false.
	/// </summary>
	public GameDataPatrolEnvironment( XmlElement xml, int index )
	{
		m_environmentID = XmlUtil.GetString( xml, "EnvID", string.Empty );
		m_environmentScene = XmlUtil.GetString( xml, "Env", string.Empty );
		m_loadingImage = XmlUtil.GetString( xml, "Image", string.Empty );
		m_longDesc = XmlUtil.GetString( xml, "Desc", string.Empty );
		m_shortDesc = XmlUtil.GetString( xml, "ShortDesc", string.Empty );
		m_postFX = XmlUtil.GetString( xml, "PostFX", string.Empty );

		m_index = index;

		m_used = false;
	}

	/// <summary>
	/// Unlike the XML constructor, this one never sets the post-effects id, so GetPostFXConfigID
	/// returns null.
	/// </summary>
	public GameDataPatrolEnvironment(string EnvID, string EnvName, string ImageName, string Desc, string ShortDesc, int index)
	{
		m_environmentID = EnvID;
		m_environmentScene = EnvName;
		m_loadingImage = ImageName;
		m_longDesc = Desc;
		m_shortDesc = ShortDesc;
		m_index = index;
		m_used = false;
	}




	public string	GetEnvID()
	{
		return m_environmentID;
	}

	public string	GetEnvScene()
	{
		return m_environmentScene;
	}

	public string	GetLoadingImage()
	{
		return m_loadingImage;
	}

	public string	GetLongDesc()
	{
		return m_longDesc;
	}

	public string	GetShortDesc()
	{
		return m_shortDesc;
	}

	public int	GetIndex()
	{
		return m_index;
	}

	public void	SetUsed()
	{
		m_used = true;
	}

	public bool	GetUsed()
	{
		return m_used;
	}

	public void	ClearUsed()
	{
		m_used = false;
	}

    public string GetPostFXConfigID()
    {
        return m_postFX;
    }

    private string m_environmentID;
	private string m_environmentScene;
	private string m_loadingImage;
	private string m_longDesc;
    private string m_shortDesc;
    private string m_postFX;
	private int m_index;

	private bool m_used;
}
