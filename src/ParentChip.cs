/*
 * Pairs a scene GameObject with the money amount it represents.
 */
using UnityEngine;

public class ParentChip
{
    public GameObject gameObject;
    public long money;
}
