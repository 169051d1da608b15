/*
 * Holds a team name and member strings, starting with an empty list unless one is supplied.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamModel
{
    public System.Collections.Generic.List<string> members { get; private set; }
    public string name { get; set; }
    public TeamModel() {
        members = new List<string>();
    }

    public TeamModel(List<string> members)
    {
        // Keeps the caller's list itself, not a copy, and null stays null.
        this.members = members;
    }
}
