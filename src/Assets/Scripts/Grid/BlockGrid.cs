using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

public class BlockGrid : NetworkBehaviour
{
    /// <summary>
    /// Awake sizes matrix from this, so a change after Awake does not resize the grid.
    /// </summary>
    public Vector2Int gridDimensions = new Vector2Int(10, 20);

    //Under this row a falling block leaves the player's control
    public int playerBlockDropZoneHeight = 16;
    public float fallInterval = 0.5f;
    public int blockPoolSize = 3;

    public UnityEvent FilledGrid = new UnityEvent();

    //Each cell holds the ID of the block group in it, 0 when empty
    public int[,] matrix;

    //Indexes into shapes of the next blocks
    public List<int> blockPool = new List<int>();

    Dictionary<int, BlockGroup> blockGroups = new Dictionary<int, BlockGroup>();
    int activeBlockID = 0;
    bool canSpin = false;
    float timeAtLastFall = 0;

    class BlockGroup
    {
        public Vector2Int position;
        public List<Vector2Int> cells = new List<Vector2Int>();
        public bool isActive = true;
    }

    //One cell Left, Right, Up, Down
    static readonly Vector2Int[] steps = { new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };

    //Tetrominoes as cell offsets x, y from the group's position: I, O, T, S, Z, J, L
    static readonly int[][] shapes =
    {
        new[] { -1, 0, 0, 0, 1, 0, 2, 0 },
        new[] { 0, 0, 1, 0, 0, 1, 1, 1 },
        new[] { -1, 0, 0, 0, 1, 0, 0, 1 },
        new[] { -1, 0, 0, 0, 0, 1, 1, 1 },
        new[] { 0, 0, 1, 0, -1, 1, 0, 1 },
        new[] { -1, 0, 0, 0, 1, 0, -1, 1 },
        new[] { -1, 0, 0, 0, 1, 0, 1, 1 },
    };

    void Awake()
    {
        matrix = new int[gridDimensions.x, gridDimensions.y];
        FillBlockPool();
    }

    void FixedUpdate()
    {
        // With fallInterval 0.5 and steps of 0.02 s, a fall comes once every 25 fixed steps.
        if (!IsServer || Time.time - timeAtLastFall < fallInterval) return;

        timeAtLastFall = Time.time;

        //Each active group falls once the cells under it are free, so none is stopped by another still to fall; the rest land
        List<int> falling = blockGroups.Keys.Where(IsActiveBlock).ToList();
        // A group that moved is removed, so each falls at most one row a tick; the loop ends on a
        // pass that moves none.
        while (falling.RemoveAll(MoveDown) > 0)
        {
        }

        // Groups left here could not move and land; nothing here ever makes a landed group active
        // again.
        falling.ForEach(id => blockGroups[id].isActive = false);
    }

    void FillBlockPool()
    {
        while (blockPool.Count < blockPoolSize)
        {
            // The int Range excludes max, so the value is 0 to 6.
            blockPool.Add(Random.Range(0, shapes.Length));
        }
    }

    public Vector3 MatrixSpaceToWorldSpace(Vector2 matrixPosition)
    {
        // One cell is one world unit, with cell 0, 0 at the grid's position.
        return transform.position + new Vector3(matrixPosition.x, matrixPosition.y, 0);
    }

    public Vector2Int GetBlock(int id)
    {
        return blockGroups[id].position;
    }

    public bool IsActiveBlock(int id)
    {
        return blockGroups[id].isActive;
    }

    public int GetActiveBlockID()
    {
        return activeBlockID;
    }

    public bool CheckCanSpin()
    {
        return canSpin;
    }

    [ServerRpc]
    public void QueueNewBlockServerRpc(int previousBlockID)
    {
        int[] shape = shapes[blockPool[0]];
        blockPool.RemoveAt(0);
        FillBlockPool();
        // Each new block allows one respin.
        canSpin = true;

        //A new group at the top middle
        var position = new Vector2Int(gridDimensions.x / 2, gridDimensions.y - 2);
        // Groups are never removed, so IDs count up from 1 and 0 stays free to mark an empty cell.
        activeBlockID = blockGroups.Count + 1;
        blockGroups[activeBlockID] = new BlockGroup { position = position };

        // When the shape does not fit, the group keeps no cells, is landed at once and FilledGrid
        // is raised.
        if (!TryMove(activeBlockID, position, Enumerable.Range(0, 4).Select(i => new Vector2Int(shape[2 * i], shape[2 * i + 1])).ToList()))
        {
            blockGroups[activeBlockID].isActive = false;
            FilledGrid.Invoke();
        }
    }

    [ServerRpc]
    public void RespinBlockPoolServerRpc()
    {
        blockPool.Clear();
        FillBlockPool();
        // Cleared so the pool can be respun only once per block.
        canSpin = false;
    }

    [ServerRpc]
    public void ShiftMatrixBlockGroupServerRpc(int id, Direction direction)
    {
        BlockGroup block = blockGroups[id];
        if (!block.isActive) return;

        // Up is allowed as well, so a group can climb a row if that row is free.
        TryMove(id, block.position + steps[(int)direction], block.cells);
    }

    //A quarter turn about the group's position
    [ServerRpc]
    public void RotateBlockServerRpc(int id)
    {
        BlockGroup block = blockGroups[id];
        if (!block.isActive) return;

        // (x, y) becomes (y, -x), so offset 1, 0 turns to 0, -1; a blocked cell stops the turn
        // with no shift to fit.
        TryMove(id, block.position, block.cells.Select(cell => new Vector2Int(cell.y, -cell.x)).ToList());
    }

    //Quick drop: the group lands at once, then the next block is queued
    [ServerRpc]
    public void AddToFastLaneServerRpc(int id)
    {
        // A group that has already landed skips the drop but still has the next block queued.
        while (blockGroups[id].isActive && MoveDown(id))
        {
        }

        blockGroups[id].isActive = false;
        QueueNewBlockServerRpc(id);
    }

    //Empties the column under world x
    public void ClearColLine(int x)
    {
        // World x becomes a column; it must fall within the grid, or matrix throws.
        x -= (int)transform.position.x;
        for (int y = 0; y < gridDimensions.y; y++)
        {
            if (matrix[x, y] == 0) continue;

            BlockGroup block = blockGroups[matrix[x, y]];
            // Cells are stored relative to the group's position, so the offset is recovered by
            // subtracting it.
            block.cells.Remove(new Vector2Int(x - block.position.x, y - block.position.y));
            matrix[x, y] = 0;
        }
    }

    bool MoveDown(int id)
    {
        return TryMove(id, blockGroups[id].position + steps[(int)Direction.Down], blockGroups[id].cells);
    }

    //Moves a group to a position with these cells, if they are in the grid and free
    bool TryMove(int id, Vector2Int position, List<Vector2Int> cells)
    {
        BlockGroup block = blockGroups[id];
        // The group's own cells are cleared first, so it does not block itself.
        SetCells(block, 0);

        // A group with no cells is always free to move.
        bool isFree = cells.All(cell => IsFreeCell(position + cell));
        if (isFree)
        {
            block.position = position;
            block.cells = cells;
        }

        // Writes the group back at its new place, or at its old one when blocked.
        SetCells(block, id);
        return isFree;
    }

    bool IsFreeCell(Vector2Int cell)
    {
        return cell.x >= 0 && cell.y >= 0 && cell.x < gridDimensions.x && cell.y < gridDimensions.y && matrix[cell.x, cell.y] == 0;
    }

    void SetCells(BlockGroup block, int id)
    {
        foreach (Vector2Int cell in block.cells)
        {
            matrix[block.position.x + cell.x, block.position.y + cell.y] = id;
        }
    }
}
