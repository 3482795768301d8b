/*
 * Holds a list of strings inside a serializable class.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardDataListHolder
{
    public List<string> list;
}
