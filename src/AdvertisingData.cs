/*
 * Holds advertising tuning values that are read from an XML resource. Init looks up the loaded
 * resource named AdvertisingData and caches it, and Get returns that cached object, which stays
 * null until Init has run.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AdvertisingData : PTXmlResource
{
    private static AdvertisingData s_data = null;


	public int RandomBlessingsPerMission;
	public float RestoreIntegrityPercentage;
	public int RestoreIntegrityHours;
	public int PatrolsPerDay;
	public int ReviveAmount;
	public int ReviveHours;
	public int FreeSoftCurrencyHours;

	[XmlAttribute("Type")]
	public string Type  
	{   
		get { return "AdvertisingData"; }
		set {}   
	}

    public static AdvertisingData Get()
    {
        return s_data;
    }

    public static void Init()
    {
        // The explicit cast throws if the resource found under this name is of another type.
        s_data = (AdvertisingData)PTXmlResources.Instance.Find("AdvertisingData");
    }
}
