/// <summary>
/// Registers the UI screen groups with PTUIScreenManager. Each call passes a group name, a layer,
/// the screen names in the group and a flag. Only the shared back-layer group passes true, and it
/// has an empty screen list. Standalone single-screen groups pass layer 0. Most are named after
/// their screen, but Loyalty holds LoyaltyReward, Advert holds GWAdvert and FE_Multiplayer holds
/// Multiplayer_SelectOpponent. The other groups sit on the Overlay, Content or Menus layers. The
/// Dialogs, DialogsFrontEnd and Notifications groups pass null for their screens.
/// </summary>
public class ScreenGroups
{
    public static void Register()
    {
        // Not part of either top level group:
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_ViewKnight", 0, new[] { "ViewKnight" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_KnightPhoto", 0, new[] { "KnightPhoto" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Profile", 0, new[] { "Profile" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Settings", 0, new[] { "Settings" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Quests", 0, new[] { "Quests" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Customise", 0, new[] { "Customise" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_EventDetails", 0, new[] {"EventDetails"}, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_EnterName", 0, new[] {"EnterName"}, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_VIP", 0, new[] {"VIP"}, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_SupplyRun", 0, new[]{"SupplyRun"}, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Wargear", 0, new[] { "Wargear" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Crafting", 0, new[] { "Crafting" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_SocialLogin", 0, new[] { "SocialLogin" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_KnightProfile", 0, new[] { "KnightProfile" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_DevMenu", 0, new[] { "DevMenu" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_DevMissions", 0, new[] { "DevMissions" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_DevLoot", 0, new[] { "DevLoot" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Credits", 0, new[] { "Credits" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_WebPage", 0, new[] { "WebPage" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Loyalty", 0, new[] { "LoyaltyReward" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Advert", 0, new[] { "GWAdvert" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_EventsOverview", 0, new[] { "EventsOverview" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_EventRewards", 0, new[] { "EventRewards" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_UpdateInfo", 0, new[] { "UpdateInfo" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_ThemedSale", 0, new[] { "ThemedSale" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_GWPhotoComp", 0, new[] { "GWPhotoComp" }, false);
        PTUIScreenManager.RegisterScreenGroup( "UIScreenGroup_GWPhotoCompAR", 0, new[] { "GWPhotoCompAR" }, false );
        PTUIScreenManager.RegisterScreenGroup( "UIScreenGroup_MultiplayerIAPs", 0, new[] { "MultiplayerIAPs" }, false );
        PTUIScreenManager.RegisterScreenGroup( "UIScreenGroup_FE_Multiplayer", 0, new[] { "Multiplayer_SelectOpponent" }, false );
		
        // Shared elements group             
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_SharedElements", PTUIScreenManager.UIScreenLayers.Overlay, new[] { "OpenSalvage" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_SharedElements_BackLayer", PTUIScreenManager.UIScreenLayers.Overlay, new string[0], true);

        // Shop group        
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Shop", PTUIScreenManager.UIScreenLayers.Overlay, new[] { "Shop", "ShopPackDetails" }, false);

        // Front End
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_FE_Core", PTUIScreenManager.UIScreenLayers.Content, new[] { "Home", "CampaignMap", "MissionDetails" }, false);

        // Add SectionC to Frontend            
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_InGameUI_PeriodicChallenge", PTUIScreenManager.UIScreenLayers.Menus, new[] { "PeriodicChallengePauseMenu", "PeriodicChallengeResultsScreen", "PeriodicChallengeFailureScreen" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_FE_SectionC", PTUIScreenManager.UIScreenLayers.Content, new[] { "Deal", "SupplyDrops" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_InGameUI", PTUIScreenManager.UIScreenLayers.Menus, new[] { "PauseMenu", "ResultsScreen", "PatrolResultsScreen", "FailureScreen" }, false);

        // Dialogs          
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Dialogs", PTUIScreenManager.UIScreenLayers.Overlay, null, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_DialogsFrontEnd", PTUIScreenManager.UIScreenLayers.Content, null, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Notifications", PTUIScreenManager.UIScreenLayers.Overlay, null, false);

        // Hud
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_HUD", PTUIScreenManager.UIScreenLayers.Menus, new[] { "HUD" }, false);

        // Tutorial
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_TutorialHUD", PTUIScreenManager.UIScreenLayers.Menus, new[] { "TutorialHUD" }, false);
        PTUIScreenManager.RegisterScreenGroup("UIScreenGroup_Tutorial", PTUIScreenManager.UIScreenLayers.Menus, new[] { "Tutorial_WeaponDefault", "Tutorial_WeaponCannon", "Tutorial_WeaponCarapace", "Tutorial_Shield" }, false);
    }
}
