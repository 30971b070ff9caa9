/*
 * Defines news entries read from XML. NewsData holds the list of NewsScene items, and each scene
 * turns its configured action into a UI call through DoAction.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using PT;

public class NewsScene 
{
    public int Index;
    public NewsAction Action;
    public string ActionData;
    public float ButtonWidth;

    // Track custom scene if created
    public PTUICustomLayoutScene CustomScene;

    public NewsScene()
    {

    }

    public void DoAction() {
        // ActionData is read as a screen name, a purchasable item id or a web address, depending
        // on Action. Any other action value does nothing.
        switch (Action) {
        case NewsAction.GoToScreen:
            UIActions.GetInstance().GoToScreen(ActionData);
            break;
        case NewsAction.Purchase:
            {
		    var item = PTIAPs.GetInstance().GetItem(ActionData, false);
                UIActions.GetInstance().ShopPurchase(item);
                break;
            }
        case NewsAction.OpenWebsite:
            UIActions.GetInstance().LinkOutToWebpage(ActionData);
            break;
        }
    }
}

public class NewsData : PTXmlResource
{
    // Properties ///////////////////////////////////////////////////////////////

    [XmlAttribute("Type")]
    public string Type
    {
        get { return "NewsData"; }
        // The setter discards its input, so the Type attribute always reads back as the constant.
        set { }
    }

 
 
    // Variables ///////////////////////////////////////////////////////////////

    public List<NewsScene> NewsSceneList;

    // Constructors ////////////////////////////////////////////////////////////

    public NewsData()
    {

    }

}
