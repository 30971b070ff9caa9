/*
 * Inherits all event details screen behaviour unchanged, adding no members.
 */
using UnityEngine;


public class UIScreen_Multiplayer_Overview : UIScreen_EventDetails
{
}
