using System.Collections.Generic;
using System.Linq;

//The CPU's input binder: each fixed update it takes the most dangerous action
public abstract class PlayerCPU : PlayerInputBinder
{
    protected List<UtilityAction> utilityActions = new List<UtilityAction>();
    Player controller;

    protected void Start()
    {
        controller = GetComponent<Player>();
        SetupInput();
    }

    protected void FixedUpdate()
    {
        if (!IsServer) return;

        // First throws if utilityActions is empty; ties keep list order, since OrderByDescending
        // is stable.
        utilityActions.OrderByDescending(action => action.CalculateDanger()).First().TakeAction(controller);
    }
}
