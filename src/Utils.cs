/*
 * Helpers for finding types by reflection and testing layer masks.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Utils
{
    public static System.Type[] GetChildrenTypesOf<T>()
    {
        // Scans every loaded assembly and returns each type assignable to T except T itself, which
        // can include interfaces and abstract types.
        return AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(domainAssembly => domainAssembly.GetTypes(), (domainAssembly, assemblyType) => new { domainAssembly, assemblyType })
            .Where(a => typeof(T).IsAssignableFrom(a.assemblyType) && a.assemblyType != typeof(T))
            .Select(a => a.assemblyType)
            .ToArray();
    }

    public static bool IsInLayer(LayerMask layerMask, int layer)
    {
        // OR-ing in the layer bit leaves the mask unchanged only when that bit was already set:
        // mask 5 gives true for layer 2 and false for layer 1.
        return layerMask == (layerMask | (1 << layer));
    }
}
