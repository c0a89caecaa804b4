using Unity.Netcode.Components;

public class OwnerNetworkAnimator : NetworkAnimator
{
    /// <summary>
    /// Sets whether the server or the client/owner authoritative
    /// This method should be communicated to all clients regardless
    /// of the animator's network visibility (IsVisible).
    /// </summary>
    /// <returns>true or false for the AuthoritativeMode</returns>
    protected override bool OnIsServerAuthoritative()
    {
        // Returning false lets the owning client, not the server, drive animation parameters and
        // triggers.
        return false;
    }
}
