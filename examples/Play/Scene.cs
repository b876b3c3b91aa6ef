/*
 * Builds the local player's grid at world x 0 and the CPU's at x 12, and plays the engine's part
 * for every component it registers. Each component gets Awake as it is added and Start once both
 * players exist. Play advances the static Time.time and sends FixedUpdate, and Draw turns both
 * grids into text. Messages reach components in the order they were made, so within a step the
 * player's components run before the CPU's.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

//Stands in for the Unity editor: builds the scene and runs the player loop
public class Scene
{
    public BlockPlayer player;
    public BlockPlayer cpu;
    public PlayerInput input;
    List<Component> components = new List<Component>();

    public Scene()
    {
        // Time.time is static and shared by every Scene, so building a new one restarts the clock.
        Time.time = 0;

        var playerObject = new GameObject();
        Add<NetworkObject>(playerObject).SpawnAsPlayerObject(0);
        input = Add<PlayerInput>(playerObject);
        player = AddPlayer(playerObject, 0);
        Add<BP_InputBinder>(playerObject);

        var cpuObject = new GameObject();
        cpu = AddPlayer(cpuObject, 12);
        Add<BlockPlayerCPU>(cpuObject);

        Send("Start");
    }

    BlockPlayer AddPlayer(GameObject playerObject, float gridX)
    {
        var gridObject = new GameObject();
        gridObject.transform.position = new Vector3(gridX, 0, 0);

        var blockPlayer = Add<BlockPlayer>(playerObject);
        // Set after BlockPlayer's Awake has been sent, so only Start and later messages see the
        // grid.
        blockPlayer.blockGrid = Add<BlockGrid>(gridObject);
        typeof(BlockPlayer).GetField("ultimateProp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(blockPlayer, new GameObject());
        return blockPlayer;
    }

    T Add<T>(GameObject gameObject) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        components.Add(component);
        Send(component, "Awake");
        return component;
    }

    //Unity's messages, called on each component that has them
    public void Send(string message)
    {
        components.ForEach(component => Send(component, message));
    }

    static void Send(Component component, string message)
    {
        // Looks the method up by name: private methods of the component's own type are found, but
        // of base classes only protected or internal ones, and a message with no method is
        // skipped.
        component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    //FixedUpdate 50 times a second of game time
    public void Play(float seconds)
    {
        // Rounds to whole steps of 0.02 s: 0.5 s gives 25 FixedUpdates, 0.02 s gives one.
        for (int step = 0; step < Math.Round(seconds * 50); step++)
        {
            Time.time += 0.02f;
            Send("FixedUpdate");
        }
    }

    //Each grid as text: @ falling, # landed, V the sword's pointer, in the row above the grid at first
    public string Draw()
    {
        var text = new StringBuilder();
        foreach (BlockPlayer blockPlayer in new[] { player, cpu })
        {
            BlockGrid grid = blockPlayer.blockGrid;
            Vector3 pointer = blockPlayer.GetUltimatePointer();
            bool useUltimate = blockPlayer.playerState == BlockPlayer.BlockPlayerState.UseUltimate;

            text.AppendLine($"{(blockPlayer == player ? "You" : "CPU")}: meter {blockPlayer.ultimateMeter}, {blockPlayer.playerState}, next {string.Concat(grid.blockPool.ConvertAll(shape => "IOTSZJL"[shape]))}{(blockPlayer.enableUpdate ? "" : ", OUT")}");
            // Starts at gridDimensions.y, one row above the matrix, where id stays 0 so only the
            // pointer can show; a 10 by 20 grid gives 21 rows.
            for (int y = grid.gridDimensions.y; y >= 0; y--)
            {
                text.Append('|');
                for (int x = 0; x < grid.gridDimensions.x; x++)
                {
                    int id = y < grid.gridDimensions.y ? grid.matrix[x, y] : 0;
                    // Converts the pointer's world x to a column: on the CPU grid at x 12, pointer
                    // x 17 is column 5.
                    bool pointed = useUltimate && x == (int)(pointer.x - grid.transform.position.x) && y == (int)pointer.y;
                    text.Append(pointed ? 'V' : id == 0 ? '.' : grid.IsActiveBlock(id) ? '@' : '#');
                }
                text.AppendLine("|");
            }
        }
        return text.ToString();
    }
}
