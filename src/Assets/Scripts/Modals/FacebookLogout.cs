/// <summary>
/// Confirm modal whose confirm logs the player out of Facebook.
/// </summary>
public class FacebookLogout : ConfirmRejectModalCanvas
{
    public override void ConfirmAction()
    {
        base.ConfirmAction();
        FacebookConnetion.Instance.LogOut();
    }
}
