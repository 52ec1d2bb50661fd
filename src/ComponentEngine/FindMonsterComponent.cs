/*
 * Shows an arrow marker at the owning unit that points horizontally toward a tracked monster or,
 * when none are tracked, toward a scene event position. Activated seeds the list with every
 * monster already in the scene and builds two textured planes parented to the unit. The scene's
 * add, remove and death events keep the list current. FixedUpdated sorts the list and turns both
 * planes toward its first entry. Deactivated destroys what Activated created, so the two calls
 * must come in pairs.
 */
using UnityEngine;
using System.Collections.Generic;
namespace ComponentEngine
{
    public sealed class FindMonsterComponent : DomeComponent, 
        DomeSceneUnitAddedEvent,
        DomeSceneUnitRemovedEvent,
        DomeSceneUnitDiedEvent,
        DomeSceneFixedUpdateEvent,
        DomeUnitAddedEvent,
        DomeUnitRemovedEvent,
        DomeUnitDiedEvent
    {
        private Texture2D bgTex;
        private Texture2D flagTex;
        /// <summary>
        /// Candidate monsters, each added with value 0. Hatreder's comparison decides which one
        /// Sort puts first.
        /// </summary>
        private List<Hatreder> hatreds;
        private DomeSceneCore scene;

        /// <summary>
        /// Index 0 is the background plane and index 1 the arrow plane. Both are always shown,
        /// hidden and rotated together.
        /// </summary>
        Transform[] planeTrans;
        DomeUnitCore unitCore;
        Material bg_material;
        Material flag_material;
        public FindMonsterComponent() { }
        public override void Activated()
        {
            unitCore = (DomeUnitCore)Entity;
            bgTex = (Texture2D)Resources.Load("UI/ui_chazhaoguaiwu_ditu", typeof(Texture2D));
            flagTex = (Texture2D)Resources.Load("UI/ui_chazhaoguaiwu_jiantou", typeof(Texture2D));
            scene = DomeSceneCore.Instance;
            hatreds = new List<Hatreder>();
            if (scene != null)
            {
                Dictionary<int, DomeComponentManager>.ValueCollection list = scene.GetAllUnits();
                if (list != null && list.Count > 0)
                {
                    foreach (DomeComponentManager u in list)
                    {
                        // Skips the owner and managers that are not units. Only monsters are
                        // tracked.
                        if (u == Entity) continue;
                        if (!(u is DomeUnitCore)) continue;
                        if (((DomeUnitCore)u).uType == EUnitType.EMonster)
                        {
                            hatreds.Add(new Hatreder((DomeUnitCore)u, 0));
                        }
                    }
                }
            }

            planeTrans = new Transform[2];

            bg_material = new Material(Shader.Find("Transparent/Diffuse"));   
            bg_material.mainTexture = bgTex;

            GameObject plane_bg = GameObject.CreatePrimitive(PrimitiveType.Plane);
            // A Unity primitive plane is 10 units wide, so the background is scaled to 4 by 4
            // while the arrow keeps the full 10.
            plane_bg.transform.localScale = new Vector3(0.4f, 1, 0.4f);
            plane_bg.transform.parent = unitCore.Transform;
            plane_bg.transform.localPosition = new Vector3(0, 0.2f, 0);
            plane_bg.GetComponent<Renderer>().material = bg_material;  
            // Removes the primitive's collider, so the marker has no collider.
            GameObject.Destroy(plane_bg.GetComponent<MeshCollider>());
            planeTrans[0] = plane_bg.transform;

            flag_material = new Material(Shader.Find("Transparent/Diffuse"));
            flag_material.mainTexture = flagTex;
            GameObject plane_flag = GameObject.CreatePrimitive(PrimitiveType.Plane);
            plane_flag.transform.localScale = new Vector3(1f, 1f, 1f);
            plane_flag.transform.parent = unitCore.Transform;
            plane_flag.transform.localPosition = new Vector3(0, 0.2f, 0);
            plane_flag.GetComponent<Renderer>().material = flag_material;
            GameObject.Destroy(plane_flag.GetComponent<MeshCollider>());
            planeTrans[1] = plane_flag.transform;

            DomeComponentMeta.RegistryObject(this);
            
        }

        public override void Deactivated()
        {
            Resources.UnloadAsset(bgTex);
            Resources.UnloadAsset(flagTex);
            GameObject.Destroy(bg_material);
            GameObject.Destroy(flag_material);
            // Activated makes both marker planes again.
            for (int i = 0; i < 2; i++)
            {
                GameObject.Destroy(planeTrans[i].gameObject);
            }
            DomeComponentMeta.UnRegistryObject(this);
        }

        #region DomeSceneUnitRemovedEvent
        public void UnitRemoved(DomeUnitCore unit, DomeSceneCore unitManager)
        {
            // Removes the first match. The break right after Remove keeps the foreach from going
            // on over the changed list.
            if (unit == null) return;
            foreach (Hatreder h in hatreds)
            {
                if (h.castUnit == unit)
                {
                    hatreds.Remove(h);
                    break;
                }
            }
        }
        #endregion

        #region DomeSceneUnitAddedEvent
        public void UnitAdded(DomeUnitCore unit, DomeSceneCore unitManager)
        {
            // Skips monsters already listed, so a repeated add creates no duplicate.
            if (unit.uType == EUnitType.EMonster)
            {
                foreach (Hatreder h in hatreds)
                {
                    if (h.castUnit == unit)
                    {
                        return;
                    }
                }
                hatreds.Add(new Hatreder(unit, 0));
            }
        }
        #endregion

        #region DomeSceneUnitDiedEvent

        public void UnitDied(DomeUnitCore unit, DomeSceneCore unitManager)
        {
            // Dead monsters leave the list the same way removed ones do.
            if (unit == null) return;
            foreach (Hatreder h in hatreds)
            {
                if (h.castUnit == unit)
                {
                    hatreds.Remove(h);
                    break;
                }
            }
        }
        #endregion

        #region DomeSceneFixedUpdateEvent

        public void FixedUpdated(DomeSceneCore scene)
        {
            // Within squared distance 100, that is 10 units, of the first entry both planes are
            // hidden. Monster 6 east and 8 north gives 36+64 = 100, which is not greater, so the
            // planes are hidden.
            Vector3 mePos = Entity.Position.CurrPosition;
            Vector3 nearestPos = mePos;
            if (hatreds != null && hatreds.Count > 0)
            {
                hatreds.Sort();
                // If the first entry's unit is null, the planes keep their previous state.
                if (hatreds[0].castUnit != null)
                {
                    nearestPos = hatreds[0].castUnit.Position.CurrPosition;
                    if (Vector3.SqrMagnitude(nearestPos - mePos) > 100f)
                    {
                        nearestPos = nearestPos - mePos;
                        // Zeroing y keeps the marker level, so only its heading changes.
                        nearestPos.y = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            planeTrans[i].gameObject.SetActive(true);
                            planeTrans[i].rotation = Quaternion.LookRotation(nearestPos);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            planeTrans[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // GetNearestEventPos writes the target into nearestPos. When it returns false, and
                // on this path in general, the planes keep their state and are never hidden.
                if (scene.GetNearestEventPos(mePos, ref nearestPos))
                {
                    nearestPos = nearestPos - mePos;
                    nearestPos.y = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        planeTrans[i].gameObject.SetActive(true);
                        planeTrans[i].rotation = Quaternion.LookRotation(nearestPos);
                    }  
                }
                return;
            }
            
        }
        #endregion

    }
}
