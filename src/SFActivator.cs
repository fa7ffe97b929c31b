using UnityEngine;

public class SFActivator : SFConstruction
{
    public LayerMask layerMask;//co go aktywuje

    public bool CheckActiveStateFlag(int activationMask) // czy biezacy stan jest zawarty w masce aktywacji
    {
        // States are numbered from 1: state n is tested against bit n-1, so state 1 needs bit 0 of
        // the mask.
        return ((1 << currentState - 1) & activationMask) != 0;
    }
}
