/*
 * Turns the local owner's device input into BlockPlayer commands. Awake caches the BlockPlayer on
 * the same object. Start, only on the owning instance, builds a PlayerInputActions set, enables
 * its BlockPlayer map and attaches a performed callback to each action, then hands the asset to
 * the local player object's PlayerInput. Each callback calls a BlockPlayer method that reaches the
 * server through an RPC, so copies the client does not own bind nothing, and OnDisable does
 * nothing for them.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public class BP_InputBinder : PlayerInputBinder
{
    BlockPlayer controller;
    PlayerInput playerInput;

    PlayerInputActions inputBindings;

    ulong owner;

    private void Awake()
    {
        controller = GetComponent<BlockPlayer>();
    }

    private void Start()
    {
        if (IsOwner)
        {
            // The PlayerInput comes from the local player object found through the spawn manager,
            // not from this component's own object.
            playerInput = NetworkManager.SpawnManager.GetLocalPlayerObject().GetComponent<PlayerInput>();
            // Must run before the actions assignment below, since it is what creates
            // inputBindings.
            SetupInput();
            owner = OwnerClientId;
            //Actions
            playerInput.actions = inputBindings.asset;
        }
    }

    private void OnDisable()
    {
        // Only the owner ran SetupInput, so only it has bindings to disable.
        if (!IsOwner) return;

        var bindingActions = inputBindings.BlockPlayer;

        bindingActions.ShiftLeft.Disable();
        bindingActions.ShiftUp.Disable();
        bindingActions.ShiftRight.Disable();
        bindingActions.QuickDrop.Disable();
        bindingActions.Rotate.Disable();
        bindingActions.Ultimate.Disable();
    }

    //Extended SetupInput()
    public override void SetupInput()
    {
        inputBindings = new PlayerInputActions();

        var bindingActions = inputBindings.BlockPlayer;

        bindingActions.Enable();
        bindingActions.ShiftLeft.Enable();
        bindingActions.ShiftRight.Enable();
        bindingActions.QuickDrop.Enable();
        bindingActions.Rotate.Enable();
        bindingActions.Ultimate.Enable();
        bindingActions.Spin.Enable();

        bindingActions.ShiftLeft.performed += ctx =>
        {
            controller.ManageShiftInput(Direction.Left);
        };

        bindingActions.ShiftUp.performed += ctx
        => {
            controller.ManageShiftInput(Direction.Up);
        };

        bindingActions.ShiftRight.performed += ctx =>
        {
            controller.ManageShiftInput(Direction.Right);
        };

        bindingActions.QuickDrop.performed += ctx =>
        {
            controller.QueueFastBlockServerRpc();
        };

        bindingActions.Rotate.performed += ctx =>
        {
            controller.ManageRotateInput();
        };

        bindingActions.Ultimate.performed += ctx =>
        {
            controller.InitiateUltimate();
        };

        bindingActions.Spin.performed += ctx =>
        {
            controller.TrySpin();
        };
    }
}
