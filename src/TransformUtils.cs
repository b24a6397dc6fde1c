using System.Collections.Generic;
using UnityEngine;

public static class TransformUtils
{
    /// <summary>
    /// Skips destroyed entries. Returns null when the list holds none.
    /// </summary>
    public static Transform NearestTransformInList(Vector3 position, List<Transform> list)
    {
        Transform nearest = null;
        float nearestDistance = Mathf.Infinity;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            float distance = Vector3.Distance(position, list[i].position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = list[i];
            }
        }
        return nearest;
    }

    /// <summary>
    /// Finds an active object by name; null when there is none.
    /// </summary>
    public static Transform FindTransform(string name)
    {
        GameObject obj = GameObject.Find(name);
        if (obj == null)
        {
            return null;
        }
        return obj.transform;
    }

    /// <summary>
    /// Depth-first search of the whole hierarchy below parent; null when no child has the name.
    /// </summary>
    public static Transform GetChildByName(string name, Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = GetChildByName(name, child);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetLayerRecursively(obj.transform.GetChild(i).gameObject, layer);
        }
    }
}
