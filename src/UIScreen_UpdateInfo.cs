/*
 * Front-end screen adding nothing beyond what UIFrontEndScreen provides.
 */
using UnityEngine;

public class UIScreen_UpdateInfo : UIFrontEndScreen
{	
}
