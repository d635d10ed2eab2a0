/*
 * Serializable holder for one table id string.
 */
using UnityEngine;

[System.Serializable]
public class TableItem
{
    public string tableId;
}
