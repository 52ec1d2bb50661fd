using UnityEngine;
using System.Xml.Serialization;
using MySListTool;
using ComponentEngine;
using System.Collections.Generic;
using player;
/// <summary>
/// Holds per-unit and per-position lists for an actor; the constructor only allocates empty
/// collections.
/// </summary>
public class AroundPos
{
    const float MARGIN = 2.0f;

    Transform actor;
    Dictionary<long, float> allRole;
    List<float> allPos;
    Collider selfCollider;
	public AroundPos (Transform tr)
	{
        actor = tr;
        allRole = new Dictionary<long, float>();
        allPos = new List<float>();
	}

   
}
