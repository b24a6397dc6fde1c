/*
 * Extension that tests whether a mask already has a given layer's bit set.
 */
using UnityEngine;
public static class LayerMaskUtils
{
    public static bool LayerMaskContainsLayer(this LayerMask mask, int layer)
    {
        return mask == (mask | (1 << layer));
    }
}
