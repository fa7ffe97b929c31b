/*
 * Serializable flags for one collectible, keyed by id: whether it is disabled and whether it is
 * unlocked.
 */
using System;

[Serializable]
public class CollectibleState
{
    public int id;
    public bool isDisabled;
    public bool isUnlocked;
}
