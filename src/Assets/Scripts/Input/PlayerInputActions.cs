/*
 * Builds one action map, BlockPlayer, whose seven actions each bind one keyboard key: a, w and d
 * shift, s drops, r rotates, q is the ultimate and e spins.
 */
using UnityEngine.InputSystem;

//What Unity's Input System generates from the PlayerInputActions asset, in its shortest form
public class PlayerInputActions
{
    public InputActionAsset asset = new InputActionAsset();
    public BlockPlayerActions BlockPlayer;

    public PlayerInputActions()
    {
        BlockPlayer = new BlockPlayerActions(asset.AddActionMap("BlockPlayer"));
    }

    public class BlockPlayerActions
    {
        InputActionMap map;
        public InputAction ShiftLeft, ShiftUp, ShiftRight, QuickDrop, Rotate, Ultimate, Spin;

        public BlockPlayerActions(InputActionMap map)
        {
            this.map = map;
            ShiftLeft = map.AddAction("ShiftLeft", "<Keyboard>/a");
            ShiftUp = map.AddAction("ShiftUp", "<Keyboard>/w");
            ShiftRight = map.AddAction("ShiftRight", "<Keyboard>/d");
            QuickDrop = map.AddAction("QuickDrop", "<Keyboard>/s");
            Rotate = map.AddAction("Rotate", "<Keyboard>/r");
            Ultimate = map.AddAction("Ultimate", "<Keyboard>/q");
            Spin = map.AddAction("Spin", "<Keyboard>/e");
        }

        /// <summary>
        /// Actions start disabled, so until this runs no key press performs any of them.
        /// </summary>
        public void Enable()
        {
            map.Enable();
        }
    }
}
