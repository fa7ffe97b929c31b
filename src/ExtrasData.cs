/*
 * A serializable record holding a single value, maxChapter.
 */
using UnityEngine;

[System.Serializable]
public class ExtrasData 
{
    public int maxChapter;
}
