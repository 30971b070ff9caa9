/// <summary>
/// A message about currency given to the player (such as the sign-in reward), shown from a
/// dialog definition like the default dialog.
/// </summary>
public class UIDialog_CurrencyMessage : PTUIDefaultDialog
{
}
