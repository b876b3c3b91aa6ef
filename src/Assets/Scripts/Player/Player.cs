using Unity.Netcode;

public class Player : NetworkBehaviour
{
    //True while the player plays
    public bool enableUpdate = true;

    //The player is out
    public void OnDeath()
    {
        // Nothing shown here sets this back to true.
        enableUpdate = false;
    }
}
