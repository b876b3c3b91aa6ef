/*
 * Runs one networked block-dropping player, with the server holding its state. Input arrives
 * through ServerRpcs. Each server FixedUpdate adds to the ultimate meter on a timer, sends meter
 * and state to clients, then either steers the active block group on the BlockGrid or advances the
 * nested ultimate's state machine. Spending 50 meter switches playerState to UseUltimate until
 * that machine reports Ended, and 25 meter buys a respin of the block pool. Shift and rotate
 * requests are routed by playerState, and clients see only what the RPCs send them.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class BlockPlayer : Player
{
    #region Controls
    [SerializeField] GameObject ultimateProp;
    [SerializeField] UltimateMove ultimate;
    #endregion

    public int playerActiveBlockGroupID = 1;
    /// <summary>
    /// Set by QueueFastBlockServerRpc and cleared by UpdateActiveBlocks on the next server tick;
    /// while it is set, shifts and rotations of the active group are ignored.
    /// </summary>
    public bool queueFastLane = false;


    //Meter gain interval
    public int ultimateMeter = 0;
    public int meterGainOnInterval = 1;
    /// <summary>
    /// Strictly more than this many seconds must pass between meter gains; with 1 per gain that is
    /// roughly 4 per second, so the 50 needed for an ultimate takes about 13 seconds.
    /// </summary>
    public float meterInterval = 0.25f;
    public float timeAtMeterLastGained = 0;


    //Block Grid
    public BlockGrid blockGrid;

    //Player State
    public enum BlockPlayerState
    {
        DropBlocks,
        UseUltimate,
    }

    public BlockPlayerState playerState = BlockPlayerState.DropBlocks;

    //Ultimate Class
    class UltimateMove
    {
        public float ultimateLength;
        float ultimateStartTime = 0;
        float poseTime = 1;

        //Pointer
        public bool pointAtTarget = true;
        public Vector3 pointerTarget = Vector3.zero;

        public GameObject executionProp;
        public BlockPlayer player;

        float gridMin;
        float gridMax;
        float gridYEnd;
        Quaternion initialRot;

        enum State
        {
            Placing,
            Striking,
            Posing,
            Ended,
        }

        State state = State.Placing;

        public void ManageStart(BlockGrid blockGrid)
        {
            // The pointer starts at matrix point (half width, height) converted to world space,
            // which Execute then lowers toward gridYEnd.
            pointerTarget = blockGrid.MatrixSpaceToWorldSpace(new Vector2(blockGrid.gridDimensions.x / 2, blockGrid.gridDimensions.y));
            gridMin = blockGrid.MatrixSpaceToWorldSpace(Vector2.zero).x;
            gridMax = blockGrid.MatrixSpaceToWorldSpace(new Vector2(blockGrid.gridDimensions.x, blockGrid.gridDimensions.y)).x;
            gridYEnd = blockGrid.MatrixSpaceToWorldSpace(Vector2.zero).y;
            initialRot = executionProp.transform.rotation;
            ultimateStartTime = Time.time;
            state = State.Placing;
        }

        public void ManageUpdate(BlockGrid blockGrid)
        {
            switch (state)
            {
                case State.Placing:

                    // With ultimateLength 3 from Start, the strike begins by itself about 3
                    // seconds after ManageStart, unless a Down shift starts it earlier.
                    if(Time.time - ultimateStartTime > ultimateLength)
                    {
                        SetSwordRotationDown();
                        state = State.Striking;
                    }

                    break;

                case State.Striking:

                    Execute(blockGrid);

                    break;

                case State.Posing:
                    
                    // Execute reset ultimateStartTime when the strike landed, so this measures the
                    // pose alone.
                    if(Time.time - ultimateStartTime > poseTime)
                    {
                        state = State.Ended;
                    }

                    break;

                case State.Ended:
                    break;
            }
        }

        public void ManageRotate()
        {
        }

        public bool HasEnded()
        {
            return state == State.Ended;
        }

        public void ManageShift(Direction direction)
        {
            // Down skips the rest of Placing and starts the strike at once.
            if(direction == Direction.Down)
            {
                state = State.Striking;
                SetSwordRotationDown();
                return;
            }

            player.SetRotationClientRpc(initialRot.eulerAngles);

            switch (direction)
            {
                case Direction.Left:

                    // Moves one world unit per press; for example, with gridMin 0, x 1.5 becomes
                    // 0.5, and further Left presses stop because 0.5 is not above 1.
                    if(pointerTarget.x > gridMin + 1)
                    {
                        pointerTarget.x--;
                    }

                    break;

                case Direction.Right:

                    // The right limit is gridMax minus 2; with gridMax 10, x 7.5 moves to 8.5, and
                    // that value blocks further moves.
                    if(pointerTarget.x < gridMax - 2)
                    {
                        pointerTarget.x++;
                    }

                    break;
            }
        }

        void SetSwordRotationDown()
        {
            Vector3 currentRotation = executionProp.transform.rotation.eulerAngles;
            currentRotation.x = 180;

            player.SetRotationClientRpc(currentRotation);
        }

        public void Execute(BlockGrid blockGrid)
        {
            Vector3 dir = Vector3.down;
            float speed = 1.5f;

            pointerTarget.y += dir.y * speed;

            // Example: starting at y 20 with gridYEnd 0, twelve ticks give y 2 and the thirteenth
            // gives 0.5, which is within 1 of the end, so the column at the truncated x is
            // cleared.
            if(pointerTarget.y <= gridYEnd + 1)
            {
                blockGrid.ClearColLine((int)pointerTarget.x);
                ultimateStartTime = Time.time;
                state = State.Posing;
            }
        }
    }

    void Start()
    {
        //New Instance if Ultimate
        ultimate = new UltimateMove
        {
            ultimateLength = 3,
            pointAtTarget = true,
            executionProp = ultimateProp,
            player = this,
        };

        if (!IsServer)
        {
            return;
        }

        //Track Grid Filled
        blockGrid.FilledGrid.AddListener(OnDeath);

        //Initialize Place Block
        blockGrid.QueueNewBlockServerRpc(playerActiveBlockGroupID);
        playerActiveBlockGroupID = blockGrid.GetActiveBlockID();

        SetUltimatePropActiveClientRpc(false);
    }

    [ClientRpc]
    void SetUltimatePropActiveClientRpc(bool isActive)
    {
        ultimateProp.SetActive(isActive);
    }

    [ClientRpc]
    void SetRotationClientRpc(Vector3 rotation)
    {
        ultimateProp.transform.rotation = Quaternion.Euler(rotation);
    }

    [ClientRpc]
    void OnChangeDataClientRpc(int meter, BlockPlayerState state)
    {
        // Clients learn meter and state only through this call, which is sent once per meter gain,
        // so spends and state switches reach them at the next gain.
        ultimateMeter = meter;
        playerState = state;
    }

    [ServerRpc]
    public void QueueFastBlockServerRpc()
    {
        queueFastLane = true;
    }

    private void FixedUpdate()
    {
        if (!IsServer) return;

        if (!enableUpdate)
        {
            return;
        }

        //Accumilate Ultimate Meter
        if (Time.time - timeAtMeterLastGained > meterInterval)
        {
            timeAtMeterLastGained = Time.time;
            ultimateMeter += meterGainOnInterval;

            //Change the data on client side
            OnChangeDataClientRpc(ultimateMeter, playerState);
        }

        switch (playerState)
        {
            case BlockPlayerState.DropBlocks:

                UpdateActiveBlocks();

                break;

            case BlockPlayerState.UseUltimate:

                DeployUltimate();

                break;
        }
    }

    public bool ToUltimatePointer()
    {
        return ultimate.pointAtTarget;
    }

    public Vector3 GetUltimatePointer()
    {
        return ultimate.pointerTarget;
    }

    #region Ultimate Input

    public void InitiateUltimate()
    {
        if (!IsOwner) return;

        InitiateUltimateServerRpc();
    }

    [ServerRpc]
    public void InitiateUltimateServerRpc()
    {
        if (!enableUpdate)
        {
            return;
        }

        if (SpendMeter(50))
        {
            SetUltimatePropActiveClientRpc(true);

            //We are using shift so we can get feedback from start
            ManageShiftInput(Direction.Down);

            // The Down shift above was issued while playerState was still DropBlocks, so it goes
            // to the active block group; the state switch and ManageStart then begin the ultimate
            // in Placing.
            playerState = BlockPlayerState.UseUltimate;
            ultimate.ManageStart(blockGrid);
        }
    }

    bool SpendMeter(int meterUsage)
    {
        // Example: a meter of 60 spending 50 leaves 10, while a meter of 40 returns false and
        // keeps 40.
        if(ultimateMeter < meterUsage)
        {
            return false;
        }

        //We can spend
        ultimateMeter -= meterUsage;
        if (ultimateMeter < 0) ultimateMeter = 0;

        return true;
    }
    #endregion

    #region Respin
    public void TrySpin()
    {
        InitiateSlotSpinServerRpc();
    }

    [ServerRpc]
    public void InitiateSlotSpinServerRpc()
    {
        if (!enableUpdate)
        {
            return;
        }

        if(!blockGrid.CheckCanSpin())
        {
            return;
        }

        if(SpendMeter(25))
        {
            blockGrid.RespinBlockPoolServerRpc();
        }
    }
    #endregion

    public void DeployUltimate()
    {
        ultimate.ManageUpdate(blockGrid);

        if(ultimate.HasEnded())
        {
            SetUltimatePropActiveClientRpc(false);

            playerState = BlockPlayerState.DropBlocks;
        }
    }

    //Controls the block group currently controlled by the player
    //Queues new blocks when the current block is no longer in control
    public void UpdateActiveBlocks()
    {
        // A new block is due once the active group falls below the drop zone height or is no
        // longer active on the grid.
        if(blockGrid.GetBlock(playerActiveBlockGroupID).y < blockGrid.playerBlockDropZoneHeight || !blockGrid.IsActiveBlock(playerActiveBlockGroupID))
        {
            if (!queueFastLane)
            {
                //We have determined that the currently active block is no longer in control, we need to queue a new one
                blockGrid.QueueNewBlockServerRpc(playerActiveBlockGroupID);
                playerActiveBlockGroupID = blockGrid.GetActiveBlockID();
            }
        }

        //Same as above but we know we need to have completely queued a fast block
        if(queueFastLane)
        {
            // The current group is sent to the fast lane and the grid's new active id replaces it;
            // clearing the flag lets shifts and rotations through again.
            blockGrid.AddToFastLaneServerRpc(playerActiveBlockGroupID);
            playerActiveBlockGroupID = blockGrid.GetActiveBlockID();

            queueFastLane = false;
        }
    }

    #region Shift and Rotate
    [ServerRpc]
    void ManageShiftServerRpc(Direction direction)
    {
        if (!enableUpdate)
        {
            return;
        }

        switch (playerState)
        {
            case BlockPlayerState.DropBlocks:

                if (!queueFastLane)
                {
                    blockGrid.ShiftMatrixBlockGroupServerRpc(playerActiveBlockGroupID, direction);
                }

                break;

            case BlockPlayerState.UseUltimate:

                ultimate.ManageShift(direction);

                break;
        }
    }

    public void ManageShiftInput(Direction direction)
    {
        ManageShiftServerRpc(direction);
    }

    [ServerRpc]
    public void ManageRotateInputServerRpc()
    {
        if (!enableUpdate)
        {
            return;
        }

        switch (playerState)
        {
            case BlockPlayerState.DropBlocks:

                if (!queueFastLane)
                {
                    blockGrid.RotateBlockServerRpc(playerActiveBlockGroupID);
                }

                break;

            case BlockPlayerState.UseUltimate:

                // Rotation has no effect during the ultimate, since ManageRotate is empty.
                ultimate.ManageRotate();

                break;
        }
    }

    public void ManageRotateInput()
    {
        ManageRotateInputServerRpc();
    }
    #endregion
}
