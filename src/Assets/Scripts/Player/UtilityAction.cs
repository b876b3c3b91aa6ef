using UnityEngine;

public abstract class UtilityAction
{
    protected abstract float decisionTickMin { get; set; }
    protected abstract float decisionTickMax { get; set; }

    float nextDecisionTime = 0;

    public abstract int CalculateDanger();

    public abstract void TakeAction(Player controller);

    //True once each decision tick, a random time between min and max after the last one
    protected bool PerformAction()
    {
        if (Time.time < nextDecisionTime)
        {
            return false;
        }

        // With min 0.1 and max 0.3, the next tick comes 0.1 to 0.3 s later; the first call always
        // returns true.
        nextDecisionTime = Time.time + Random.Range(decisionTickMin, decisionTickMax);
        return true;
    }
}
