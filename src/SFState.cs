using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One state of a construction. It is reached when every activator is in a state that its
/// activation mask holds (bit n-1 for state n).
/// </summary>
public class SFState : ScriptableObject
{
    public int id;
    public string label;
    public List<SFActivator> activators = new List<SFActivator>();
    public List<int> activationStates = new List<int>();
    public int activatorCount;

    public void init(int id)
    {
        this.id = id;
        label = "State " + id;
    }
}
