/*
 * Holds quest definitions loaded as an XML resource and exposes them through a static accessor.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using PT;

public class QuestsData : PTXmlResource
{
    // Singleton /////////////////////////////////////////////////////////////////

    private static QuestsData s_data = null;

    /// <summary>
    /// Returns whatever Init last stored, so it yields null until Init has run.
    /// </summary>
    public static QuestsData Get()
    {
        return s_data;
    }

    // Initialisation ////////////////////////////////////////////////////////////////

    public static void Init()
    {
        // The cast throws if the resource found under this name is not a QuestsData.
        s_data = (QuestsData) PTXmlResources.Instance.Find("QuestsData");
    }

    // Properties ///////////////////////////////////////////////////////////////

    [XmlAttribute("Type")]
    public string Type
    {
        get { return "QuestsData"; }
        set { }
    }


    // Variables /////////////////////////////////////////////////////////////////

    public PTSerializableList<QuestTypeBase> QuestDefs;

    // Constructors /////////////////////////////////////////////////////////////////

    public QuestsData()
    {

    }

}
