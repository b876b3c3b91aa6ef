/*
 * Base for binders; PlayerCPU calls SetupInput from Start to connect its actions.
 */
using Unity.Netcode;

public abstract class PlayerInputBinder : NetworkBehaviour
{
    public abstract void SetupInput();
}
