/// <summary>
/// Carries only the notification passed to the base class; SetUpNotification adds no setup of its
/// own.
/// </summary>
public class UIServerSettingsNotificationData : PTUINotificationData {

  /// <summary>
  /// Init with notification object
  /// </summary>
  public UIServerSettingsNotificationData( PTUINotification notification ) : base(notification)
  {}

  /// <summary>
  /// Does nothing
  /// </summary>
  public override void SetUpNotification( ){}

} /* UIServerSettingsNotificationData */
