/// <summary>
/// Confirm modal whose confirm turns off notifications through the scene's Settings.
/// </summary>
public class DisableNotifications : ConfirmRejectModalCanvas
{
    public override void ConfirmAction()
    {
        base.ConfirmAction();
        FindObjectOfType<Settings>().DisableNotifications();
    }
}
