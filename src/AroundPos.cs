/*
 * Gives each pursuer a fixed angular slot around this actor and turns that slot into a destination
 * point at a given radius. The first GetPos call for a unit id claims the lowest free angle and
 * records it in both allRole (per unit) and allPos (taken angles). Every later call for that id
 * reuses the stored angle. The slot is applied by rotating the flat direction from the actor
 * toward the pursuer.
 */
using UnityEngine;
using System.Xml.Serialization;
using MySListTool;
using ComponentEngine;
using System.Collections.Generic;
using player;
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

    /// <summary>
    /// 追击者的站位：每个追击者占一个角度槽（0, +30, -30, +60, ... 度），
    /// 在本单位指向追击者的方向上按槽旋转，距离为给定半径
    /// </summary>
    public Vector3 GetPos(DomeUnitCore who, float radius)
    {
        float angle;
        // When the id is unknown, TryGetValue leaves angle at 0, so the search tries 0 first and
        // then i=0 gives 30, i=1 gives -30, i=2 gives 60, i=3 gives -60.
        if (!allRole.TryGetValue(who.iRealId, out angle))
        {
            for (int i = 0; allPos.Contains(angle); i++)
                angle = ((i + 2) / 2) * 30f * (i % 2 == 0 ? 1f : -1f);
            allRole.Add(who.iRealId, angle);
            allPos.Add(angle);
        }
        Vector3 dir = who.Position.CurrPosition - actor.position;
        dir.y = 0;
        // A pursuer exactly above or on the actor has a zero flat direction, and normalizing it
        // would give no usable offset, so the actor's forward is used.
        if (dir.sqrMagnitude <= 0)
            dir = actor.forward;
        Vector3 pos = actor.position + Quaternion.Euler(0, angle, 0) * dir.normalized * radius;
        // 已站在槽位上（浮点误差）却仍在范围外时，往里收一成，否则追击者原地不动、永远够不着
        return (pos - who.Position.CurrPosition).sqrMagnitude > 0.01f ? pos : actor.position + (pos - actor.position) * 0.9f;
    }
}
