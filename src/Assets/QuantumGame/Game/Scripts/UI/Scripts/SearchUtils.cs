/*
 * Walks a Transform hierarchy depth-first and gathers TFind components in pre-order, parent before
 * children and children by index. Any descendant carrying a TBarrier is skipped along with its
 * whole subtree, including its own TFind.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SearchUtils
{
    public static List<TFind> GetComponentsInChildrenWithBarrier<TFind, TBarrier>(Transform root)
    {
        var result = new List<TFind>();
        Collect<TFind, TBarrier>(root, result, true);
        return result;
    }

    private static void Collect<TFind, TBarrier>(Transform transform, List<TFind> result, bool isRoot)
    {
        // isRoot lets a search start on an object that itself has TBarrier.
        if (!isRoot && transform.GetComponent<TBarrier>() != null)
        {
            return;
        }

        var found = transform.GetComponent<TFind>();
        if (found != null)
        {
            result.Add(found);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Collect<TFind, TBarrier>(transform.GetChild(i), result, false);
        }
    }
}
