using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Xml;
using UnityEngine;

/*
   To use the system, see the PTXmlResource_Example.cs file
*/

public class PTXmlResource
{
	[XmlAttribute("ResourceName")]
	public string ResourceName;
	
	//Override this in your sub class to call whatever aftermath function 
	//you need for this particular resource when it gets loaded.
	//For example, if your data is boolean on whether or not a level gets unlocked
	//then you would scan through the data in the overridden PostLoad() and 
	//set up your internal list of unlocked levels for easy access, and so on.
	public virtual void PostLoad() 
	{
		
	}
}

public class PTXmlResourceContainer : IXmlSerializable
{
	public List<PTXmlResource> m_resourceList;

	public PTXmlResourceContainer()
	{
		m_resourceList = null;
	}

	/// <summary>
	/// The value Deserialize returns is not kept; ReadXml registers each resource in
	/// PTXmlResources.Instance. The server cache is tried before the bundled asset. Returns true
	/// whenever either stream was found.
	/// </summary>
	static public bool Load( string filename )
	 {
    	//Just look for the res_all containers from now
		XmlSerializer serializer = PTSerializerCache.GetSerializer("PTXmlResourceContainer");

		MemoryStream stream = null;

		//try loading cached file
		if(null != ServerFileLocalCacheManager.P_cInstance)
		{
			stream = ServerFileLocalCacheManager.P_cInstance.OpenCachedFileForResource(filename);
		}

		if(null == stream)
		{
			TextAsset asset = Resources.Load( filename ) as TextAsset;
			if (null != asset)
			{
				stream = new MemoryStream(asset.bytes);
			}
		}

		if (stream != null)
		{
			serializer.Deserialize( stream );
			stream.Close();
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// FileMode.Create overwrites any existing file.
	/// </summary>
	public void Save( string filename ) {
		XmlSerializer serializer = PTSerializerCache.GetSerializer("PTXmlResourceContainer");
    	FileStream stream = 
			new FileStream( filename, System.IO.FileMode.Create, System.IO.FileAccess.Write );

		serializer.Serialize( stream, this); 
		stream.Close();
	}

	public void WriteXml(XmlWriter writer) {

		if (m_resourceList != null) {
			foreach (PTXmlResource res in m_resourceList) {
					
				XmlSerializer ser = PTSerializerCache.GetSerializer(res.GetType().AssemblyQualifiedName);
				ser.Serialize(writer, res);
			}
		}
	}

	public void ReadXml(XmlReader reader) {

		string rootElement = reader.Name;
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return;
		}
		reader.Read();

		while (true) {

			string resourceName = reader.GetAttribute("ResourceName");
			// The first resource registered under a name wins, and later ones are skipped. This
			// also holds across separate Load calls.
			if (PTXmlResources.Instance.Get(resourceName) == null)
			{
			    // Reading Xml for this object
			    string typename = reader.GetAttribute("Type");
				Type resourceType = string.IsNullOrEmpty(typename) ? null : Type.GetType(typename);
				if (resourceType != null && !typeof(PTXmlResource).IsAssignableFrom(resourceType))
				{
					throw new XmlException("Type '" + typename + "' is not a PTXmlResource.");
				}
				XmlSerializer ser = PTSerializerCache.GetSerializer(typename);
				PTXmlResource obj = (PTXmlResource)ser.Deserialize(reader);
				// PostLoad runs before the resource is registered, so lookups made from PostLoad
				// do not find it.
				obj.PostLoad();
				PTXmlResources.Instance.Add(resourceName, obj);
			}
			else
			{
				reader.Skip();	
			}

			// Reaching the container's end element ends the loop.
			if (reader.Name == rootElement)
			{
				reader.Read();
				break;
			}

		}
	}

	public System.Xml.Schema.XmlSchema GetSchema() 
	{
		return null;
	}
	
	public void AddResource(PTXmlResource res) {
		if (m_resourceList == null) {
			m_resourceList = new List<PTXmlResource>();
		}
		m_resourceList.Add(res);
	}

	public void Clear() {
		if (m_resourceList != null) {
			m_resourceList.Clear();
		}
	}
}
