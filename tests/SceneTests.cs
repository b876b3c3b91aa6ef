/*
 * Each test builds a Scene, drives it with key presses through the player's PlayerInput and with
 * fixed steps through Play, then checks the player's grid through group positions, the matrix, or
 * BlockPlayer's meter and state.
 */
using System.Linq;
using Xunit;

//One class, so that the tests run one at a time: the scene's clock is static
public class SceneTests
{
    /// <summary>
    /// xUnit makes a new SceneTests for every test, so each test starts from a fresh Scene and a
    /// clock reset to 0.
    /// </summary>
    Scene scene = new Scene();
    BlockGrid grid => scene.player.blockGrid;
    int block => scene.player.playerActiveBlockGroupID;

    [Fact]
    public void StartPlacesEachFirstBlockAtTheTop()
    {
        Assert.Equal(18, grid.GetBlock(block).y);
        Assert.Equal(18, scene.cpu.blockGrid.GetBlock(scene.cpu.playerActiveBlockGroupID).y);
    }

    [Fact]
    public void BlocksFallAndTheNextComesUnderTheDropZone()
    {
        int first = block;
        scene.Play(0.6f);
        // 0.6 s is 30 steps; with fallInterval 0.5 the group has fallen once, from 18 to 17.
        Assert.Equal(17, grid.GetBlock(first).y);
        scene.Play(1f);
        Assert.NotEqual(first, block);
    }

    [Fact]
    public void MeterGrowsOneEveryQuarterSecond()
    {
        scene.Play(1f);
        Assert.Equal(3, scene.player.ultimateMeter);
    }

    [Fact]
    public void ShiftMovesOneCellAndStopsAtTheWall()
    {
        scene.Play(0.6f);
        Press("wa");
        Assert.Equal((4, 18), (grid.GetBlock(block).x, grid.GetBlock(block).y));
        Press("aaaaa");
        // Cells encodes x + 10 y, so i % 10 == 0 means a cell in column 0; moves blocked by the
        // wall leave the group there.
        Assert.Contains(Cells(block), i => i % 10 == 0);
    }

    [Fact]
    public void RotateTurnsTheBlock()
    {
        int[] cells = Cells(block);
        Press("r");
        // Every shape changes cells, even O, since a quarter turn maps each offset (x, y) to (y,
        // -x).
        Assert.NotEqual(cells, Cells(block));
    }

    [Fact]
    public void QuickDropLandsTheBlockAndTheNextComes()
    {
        int first = block;
        Press("s");
        scene.Play(0.02f);
        // Each shape has offset (0, 0) in its lowest row, so a drop to the floor from x 5 fills
        // index 5, column 5 of row 0.
        Assert.Contains(5, Cells(first));
        Assert.False(grid.IsActiveBlock(first));
        Assert.Equal(18, grid.GetBlock(block).y);
    }

    [Fact]
    public void UltimateClearsTheColumnUnderThePointer()
    {
        Press("q");
        Assert.Equal(BlockPlayer.BlockPlayerState.DropBlocks, scene.player.playerState);

        Press("s");
        scene.Play(0.02f);
        scene.player.ultimateMeter = 50;
        Press("qa");
        Assert.Equal(4, scene.player.GetUltimatePointer().x);
        Press("d");
        scene.Play(3.5f);
        Assert.All(Enumerable.Range(0, 20), y => Assert.Equal(0, grid.matrix[5, y]));

        int active = block;
        scene.Play(1.5f);
        Assert.NotEqual(active, block);
    }

    [Fact]
    public void RespinSpendsMeterOncePerBlock()
    {
        Press("e");
        Assert.True(grid.CheckCanSpin());
        scene.player.ultimateMeter = 50;
        // RespinBlockPoolServerRpc clears canSpin and only QueueNewBlockServerRpc sets it again,
        // so with no new block in between the meter pays only once.
        Press("ee");
        Assert.Equal(25, scene.player.ultimateMeter);
    }

    [Fact]
    public void FilledGridPutsThePlayerOut()
    {
        for (int i = 0; i < 30 && scene.player.enableUpdate; i++)
        {
            Press("s");
            scene.Play(0.1f);
        }
        int last = block;
        scene.player.ultimateMeter = 50;
        Press("qe");
        scene.Play(2f);
        Assert.Equal(50, scene.player.ultimateMeter);
        Assert.Equal(last, block);
    }

    [Fact]
    public void CpuMovesItsBlock()
    {
        scene.Play(0.1f);
        Assert.NotEqual(5, scene.cpu.blockGrid.GetBlock(scene.cpu.playerActiveBlockGroupID).x);
    }

    [Fact]
    public void OnDisableStopsAllKeysButSpin()
    {
        scene.Send("OnDisable");
        scene.player.ultimateMeter = 25;
        Press("ae");
        Assert.Equal(5, grid.GetBlock(block).x);
        Assert.Equal(0, scene.player.ultimateMeter);
    }

    [Fact]
    public void GroupOnAFallingGroupFallsWithIt()
    {
        int upper = block;
        Press("aaaaa");
        // Called directly, this leaves the first group active, so both groups are active and fall
        // in the same tick.
        grid.QueueNewBlockServerRpc(upper);
        int lower = grid.GetActiveBlockID();
        Shift(lower, Direction.Down, 5);
        Shift(lower, Direction.Left, 5);
        Shift(upper, Direction.Down, 10);

        int y = grid.GetBlock(upper).y;
        scene.Play(0.6f);
        // FixedUpdate retries the remaining groups until none moves, so upper falls once lower has
        // freed the cells under it.
        Assert.Equal(y - 1, grid.GetBlock(upper).y);
    }

    void Press(string keys)
    {
        foreach (char key in keys)
        {
            scene.input.PressKey(key);
        }
    }

    void Shift(int id, Direction direction, int times)
    {
        for (int i = 0; i < times; i++)
        {
            grid.ShiftMatrixBlockGroupServerRpc(id, direction);
        }
    }

    //Cells of a group as x + 10 y
    int[] Cells(int id)
    {
        // 200 cells assume the 10 by 20 grid: i % 10 is x and i / 10 is y.
        return Enumerable.Range(0, 200).Where(i => grid.matrix[i % 10, i / 10] == id).ToArray();
    }
}
