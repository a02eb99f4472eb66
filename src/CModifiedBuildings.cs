/*
 * Plain data holders for a list of building records, each with an id, location text, direction and
 * map.
 */
using UnityEngine;
using System.Collections.Generic;

public class CModifiedBuilding
{
    public int id = -1;

    public string location = string.Empty;

    public int direction = -1;

    public int map = -1;
}

public class CModifiedBuildings
{
    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<CModifiedBuilding> Buildings = new List<CModifiedBuilding>();
}
