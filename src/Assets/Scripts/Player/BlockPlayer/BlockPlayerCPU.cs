/*
 * Gives the CPU player a single utility action that, whenever its decision timing lets it act,
 * shifts a BlockPlayer one step left or right at random; during an ultimate the same shift moves
 * the pointer instead.
 */
using System;
using UnityEngine;

public class BlockPlayerCPU : PlayerCPU
{
    public override void SetupInput()
    {
        utilityActions.Add(new EliminatePlayer());
    }

    class EliminatePlayer : UtilityAction
    {
        protected override float decisionTickMin { get; set; } = 0.1f;
        protected override float decisionTickMax { get; set; } = 0.5f;

        public override int CalculateDanger()
        {
            return 1;
        }

        public override void TakeAction(Player controller)
        {
            if (PerformAction() == false) return;

            //Decide target
            BlockPlayer player = controller as BlockPlayer;

            if (player != null)
            {
                Direction[] dirs = {
                    Direction.Left,
                    Direction.Right,
                };

                System.Random random = new System.Random();
                Direction dir = dirs[random.Next(dirs.Length)];

                player.ManageShiftInput(dir);
            }
        }
    }
}
