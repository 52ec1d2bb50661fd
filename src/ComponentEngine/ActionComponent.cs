/*
 * Drives one unit's animation and combat behaviour by keeping a table of its animation clips,
 * bones and rim-light materials, and by playing idle, move, skill, hit and death animations on it.
 * Updated is the per-frame entry point: it advances hit shifts or the current action's curved
 * move, hands control to UpdateAction, UpdateHit, UpdateDie or UpdateSpecifiedAnimation according
 * to current_status, and otherwise applies gravity. Skills run through SkillHelper objects: the
 * active one sits in current_skill_helper, and helpers set aside sit in cached_skill_helper.
 * PlaySkill and PreCheckSkillAction search that cache to continue a combo inside its click window.
 * Hits start ShiftImplement displacements and a frame-spanning ShockAffair, and ResetStatus
 * returns everything to Free and idle. Activated fills the tables that the other methods read.
 */
using ComponentEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Registered with DomeComponentMeta in Activated and unregistered in Deactivated; every state
    /// change below goes through current_status, which decides which per-frame update Updated runs.
    /// </summary>
    public sealed class ActionComponent:DomeComponent,DomeInterface,DomeSceneUpdateEvent
    {
        public const float joystick_brake = 0.7225f;
        /// <summary>
        /// Static and writable, so a change affects every instance; Updated adds it to
        /// gravity_volecity each frame while the unit is airborne.
        /// </summary>
        public static Vector3 gravity = new Vector3(0, -98.0f, 0);

        /// <summary>
        /// Written to the _RimColor of every material in materials when a hit lands; Updated puts
        /// the saved colours back 0.2 seconds later.
        /// </summary>
        public readonly Color flash_color = new Color(1.0f, 0.8f, 0.4f, 0.93f);

        /// <summary>
        /// Maps each rim-light material to the _RimColor it had when captured, so the hit flash can
        /// be undone; ResetRimColor captures the colours again.
        /// </summary>
        Dictionary<Material, Color> rimLightMaterial = null;

        /// <summary>
        /// Bone name to Transform, used to bind visual effects; besides the hierarchy entries it
        /// holds two alias keys that both point at the unit's root transform.
        /// </summary>
        private Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
        /// <summary>
        /// Keyed by the state name with everything up to and including its second underscore
        /// removed, then lower-cased; PlayAnimation and every lookup lower-case their names to
        /// match.
        /// </summary>
        private Dictionary<string, AnimationState> animation_states = new Dictionary<string, AnimationState>();
        public Dictionary<string, AnimationState> Aniamtions { get { return animation_states; } }
        public Dictionary<string, Transform> Bones {get{ return bones; }}
        /// <summary>
        /// Lower-cased name of the last animation requested; PlayAnimation sets it even when no
        /// such clip exists, and UpdateHit switches on it.
        /// </summary>
        public string current_animation = null;
        /// <summary>
        /// -1 means no hit flash is pending; otherwise it holds the Time.time at which the flash
        /// started.
        /// </summary>
        private float flash_time = -1;

        /// <summary>
        /// Rim-light materials found in Activated; these are the ones the hit flash recolours.
        /// </summary>
        private List<Material> materials = new List<Material>();
        /// <summary>
        /// The skill whose actions are being played; PlayMove, UpdateAction and PlaySkill move it
        /// into cached_skill_helper when another skill or movement takes over.
        /// </summary>
        public SkillHelper current_skill_helper = null;
        public ActionHelper current_action = null;
        public HitHelper current_hithelper = null;
        public CurveHelper current_movehelper = null;
        /// <summary>
        /// Skill helpers set aside so that a later PlaySkill for the same skill can resume the
        /// combo at the next action, if it arrives within that action's click window.
        /// </summary>
        private List<SkillHelper> cached_skill_helper = new List<SkillHelper>();

        /// <summary>
        /// Chooses what Updated does each frame; PlaySkill, PlayMove and PlaySpecifiedAnimation
        /// check it before they start anything.
        /// </summary>
        public ActorStatus current_status = ActorStatus.Free;

        /// <summary>
        /// Displacements started by hits; while any remain, UpdateMove advances only these and the
        /// action's curved move waits.
        /// </summary>
        public List<ShiftImplement> shift_implements = new List<ShiftImplement>();
        public Stack<Vector4> shift_stacked_positions = new Stack<Vector4>();

        private Animation animation = null;
        /// <summary>
        /// Freeze counter: 0 means off; FreezeAnimation sets 1, Updated counts up to 3 and then
        /// stops the Animation every frame until PlayAnimation sets it back to 0.
        /// </summary>
        private int is_anim_freezing = 0;
        /// <summary>
        /// Layer captured in Activated; ResetLayer restores it after an action or shift switched
        /// the unit to the ignore-collision layer.
        /// </summary>
        int unit_base_layer = -1;
        /// <summary>
        /// Set by PlayDie; when death arrives during a hit reaction, UpdateHit checks it once the
        /// reaction ends and then plays death_animation.
        /// </summary>
        bool is_dying = false;
        string death_animation = null;

        /// <summary>
        /// Duration limit for PlaySpecifiedAnimation, with fStartTime as its start; a value of 0 or
        /// less means it ends only when the clip stops.
        /// </summary>
        private float fSpecifiedAnimationTime;
        private float fStartTime;

        /// <summary>
        /// Downward speed built up while airborne; Updated resets it to zero as soon as the
        /// controller is grounded.
        /// </summary>
        private Vector3 gravity_volecity = Vector3.zero;

        /// <summary>
        /// Attached to the unit for the frames a hit reaction lasts; a new hit finishes the old one
        /// first, and ResetStatus finishes it.
        /// </summary>
        ShockAffair shockAffair;

        /// <summary>
        /// The combat action being carried out; it comes from PlaySkill or is created in
        /// UpdateAction for chained actions, and unit.FinishAction is called before each place that
        /// drops it.
        /// </summary>
        CombatAction combatAction;

        /// <summary>
        /// Cast of Entity; the component only works on DomeUnitCore entities, and the cast throws
        /// for any other entity type.
        /// </summary>
        private DomeUnitCore unit
        {
            get{return (DomeUnitCore)Entity;}
        }

        /// <summary>
        /// These private properties route transform and gameObject to the unit's own Transform and
        /// BaseGameObject, so every use below refers to the unit's objects.
        /// </summary>
        private Transform transform
        {
            get{return unit.Transform;}
        }
        private GameObject gameObject
        {
            get{return unit.BaseGameObject;}
        }

        /// <summary>
        /// Attack number of the latest combat action; UpdateAction copies it onto chained actions
        /// so their numbers match the attack that started the combo.
        /// </summary>
        public int last_attack_id = 0;

        /// <summary>
        /// Per-instance hooks; each is invoked after the matching FightManager hook, when that one
        /// is set.
        /// </summary>
        public PlaySkillDelegate OnPlaySkill;
        public EmitBulletDelegate OnEmitBullet;
        public PlayMoveDelegate OnPlayMove;
        public PlayActionDelegate OnPlayAction;
        public PlayActionEndDelegate OnPlayActionEnd;
        public BulletHitDelegate OnBulletHit;
        public PlayHitDelegate OnPlayHit;
        public ShiftEndDelegate OnShiftEnd;
        public PlaySpecifiedAnimationEndDelegate OnPlaySpecifiedAnimationEnd;

        /// <summary>
        /// Must run before the play methods, because it fills animation_states, bones, materials
        /// and rimLightMaterial and stores the base layer.
        /// </summary>
        public override void Activated()
        {
            base.Activated();
            //设置动画组件
            animation = gameObject.GetComponent<Animation>();
            // The Animation is looked up on the root object first and in the children only if the
            // root has none; without one, every play method returns early.
            if (!animation)
            {
                animation = gameObject.GetComponentInChildren<Animation>();
            }
            if (animation)
            {
                foreach (AnimationState state in animation)
                {
                    string s = state.name;
                    // Finds the second underscore. With a state named "a_b_Run", index is 3 and
                    // the key becomes "run"; with one underscore or none, the second IndexOf
                    // returns -1, nothing is removed and the whole name is lower-cased.
                    int index = s.IndexOf('_', s.IndexOf('_') + 1);
                    s = s.Remove(0, index + 1).ToLower();
                    // Dictionary.Add throws if two states shorten to the same key.
                    animation_states.Add(s, state);
                }
            }

            // Ensures a child named "MagicWeapon" exists under the unit, with an identity local
            // transform.
            if (!unit.Transform.FindChild("MagicWeapon"))
            {
                GameObject go = new GameObject("MagicWeapon");
                go.transform.parent = unit.Transform;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
            }


            // Cleared first so a second activation does not hit duplicate keys on the two alias
            // entries below.
            bones.Clear();
            bones.Add(T._("不绑定"), transform);
            bones.Add("Root", transform);
            // The dictionary is passed by ref to Utils.EnumNode to add further bone entries under
            // the root.
            Utils.EnumNode(transform, ref bones);
            SkinnedMeshRenderer[] meshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            rimLightMaterial = new Dictionary<Material, Color>();

            // For each skinned mesh, rim-light materials have their shader replaced by one of two
            // rim-light shaders, and their current _RimColor is saved for the hit flash to
            // restore.
            foreach (SkinnedMeshRenderer skinnedmesh in meshes)
            {
                foreach (Material mat in skinnedmesh.materials)
                {
                    // The match is case-insensitive on the shader name; a "transparent" variant
                    // keeps a transparent rim-light shader.
                    if (mat.shader.name.ToLower().Contains("rimlight"))
                    {
                        if (mat.shader.name.ToLower().Contains("transparent"))
                        {
                            mat.shader = Shader.Find("TalraLia/Transparent/RimLight");
                            rimLightMaterial.Add(mat, mat.GetColor("_RimColor"));
                        }
                        else
                        {
                            mat.shader = Shader.Find("TalraLia/RimLight");
                            rimLightMaterial.Add(mat, mat.GetColor("_RimColor"));
                        }
                        materials.Add(mat);
                    }
                }

                // Shadow receiving is switched off for every skinned mesh, rim-light or not.
                skinnedmesh.receiveShadows = false;
            }
            // Adds an AudioSource with a 25-unit maximum distance when the object has none, so
            // that sound effects have a source to play through.
            if (!gameObject.audio)
            {
                AudioSource source = gameObject.AddComponent<AudioSource>();
                source.maxDistance = 25f;
            }

            // Nudges the character controller up by 0.1 once on activation.
            unit.Controller.Move(Vector3.up * 0.1f);

            // Saved after the setup above so that ResetLayer can undo later switches to the
            // ignore-collision layer.
            unit_base_layer = unit.BaseGameObject.layer;
            DomeComponentMeta.RegistryObject(this);
        }

        /// <summary>
        /// Called when an action or shift that ignored collisions ends, from UpdateMove and
        /// ResetStatus.
        /// </summary>
        public void ResetLayer()
        {
            unit.BaseGameObject.layer = unit_base_layer;
        }

        /// <summary>
        /// Unregisters before base teardown, the reverse of the order used in Activated.
        /// </summary>
        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
            base.Deactivated();
        }
        // 当前状态下，检测动画是否可以被移动动画的覆盖
        public bool CanMoveInCurrState(ref bool actionMove)
        {
            // Free always allows movement; during PlayAction the current action's can_move flag
            // decides and is also written to actionMove; in any other state the result is false
            // and actionMove is left unchanged.
            if (current_status == ActorStatus.Free)
            {
                return true;
            }
            else if (current_status == ActorStatus.PlayAction && current_skill_helper != null && current_skill_helper.current_action_pointer != null)
            {
                actionMove = current_skill_helper.current_action_pointer.action.can_move;
                return actionMove;
            }
            return false;
        }


        /// <summary>
        /// The idle name depends on whether the scene type is EScene and on the mount or wing; a
        /// mount or wing also plays its own idle.
        /// </summary>
        public void PlayIdle(bool replay = false, float scale = 1.0f)
        {
            string idlestr = string.Empty;
            if (unit.HasMount)
            {
                unit.Mount.PlayIdle();
                idlestr = AnimationName.IDLE(DomeSceneCore.Instance.eSceneType == ESceneType.EScene, true , false);
            }
            else if (unit.HasWing)
            {
                unit.Wing.PlayIdle();
                idlestr = AnimationName.IDLE(DomeSceneCore.Instance.eSceneType == ESceneType.EScene, false, true);
            }
            else
            {
                idlestr = AnimationName.IDLE(DomeSceneCore.Instance.eSceneType == ESceneType.EScene, false, false);
            }

            // A time of -1 is non-zero, so PlayAnimation loops the idle clip.
            PlayAnimation(idlestr, -1, replay, scale);
            // Takes the unit out of the move manager, so idle also ends any managed movement.
            DomeSceneCore.Instance.moveManager.RemoveUnit(Entity.iRealId);
        }

        /// <summary>
        /// Does nothing while the unit is dying or carrying out a combat action; otherwise it sets
        /// a skill in progress aside, plays the run animation and leaves the unit Free.
        /// </summary>
        public void PlayMove(int actionflag, float time = 0.0f, bool replay = false, float scale = 1.0f)
        {
            if (current_status == ActorStatus.PlayDeath || is_dying)
            {
                return;
            }

            // A combat action in progress blocks movement; a plain PlayAction without a
            // combatAction does not.
            if (current_status == ActorStatus.PlayAction && combatAction != null)
            {
                return;
            }

            // The skill is moved into the cache, not dropped, so a follow-up PlaySkill for it can
            // still continue the combo within its click window.
            if (current_skill_helper != null)
            {
                cached_skill_helper.Add(current_skill_helper);
                current_skill_helper = null;
            }
            bool scene = DomeSceneCore.Instance.eSceneType == ESceneType.EScene;
            string run_animation = string.Empty;
            if (this.unit.HasMount)
            {
                Entity.Mount.PlayMove(scale);
                run_animation = AnimationName.MOVE(scene, true, false, gameObject.tag == "Player");
                // actionflag 2 replaces the run animation with a fixed walk name for mounted and
                // unmounted units; winged units ignore the flag.
                if (actionflag == 2)
                {
                    run_animation = "zqxz";
                }
            }
            else if (this.unit.HasWing)
            {
                Entity.Wing.PlayMove(scale);
                run_animation = AnimationName.MOVE(scene, false, true, gameObject.tag == "Player");
            }
            else 
            {
                run_animation = AnimationName.MOVE(scene, false, false, gameObject.tag == "Player");
                if (actionflag == 2)
                {
                    run_animation = "xingzou";
                }
            }

            PlayAnimation(run_animation, time, replay, scale);

            if (OnPlayMove != null)
            {
                OnPlayMove();
            }
            // Set after the hooks, so OnPlayMove still sees the status from before the move.
            current_status = ActorStatus.Free;
        }
        // 播放指定动画
        public bool PlaySpecifiedAnimation(string name, float time = 0.0f, bool replay = false, float scale = 1.0f, PlaySpecifiedAnimationEndDelegate endDelegate = null)
        {
            // Only starts from Free; the status, timer and end callback are set only when the clip
            // actually exists and starts.
            if (current_status != ActorStatus.Free)
            {
                return false;
            }
            if (PlayAnimation(name, time, replay, scale))
            {
                current_status = ActorStatus.PlaySpecifiedAnimation;
                fStartTime = Time.time;
                // With time 0 the clip plays once and ends when it stops; with a positive time it
                // loops and UpdateSpecifiedAnimation ends it after that many seconds.
                fSpecifiedAnimationTime = time;
                OnPlaySpecifiedAnimationEnd = endDelegate;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when no state with that lower-cased name exists.
        /// </summary>
        float AnimationLength(string name)
        {
            var _name = name.ToLower();
            if (animation_states.ContainsKey(_name))
            {
                return animation_states[_name].length;
            }
            return 0f;
        }
        /// <summary>
        /// Returns true when the clip starts, or is already the current animation and replay is
        /// false; returns false for no Animation, an empty name or an unknown name.
        /// </summary>
        public bool PlayAnimation(string name, float time = 0.0f, bool replay = false, float scale = 1.0f)
        {
            if (!animation || name == null || name.Length < 1)
            {
                return false;
            }
            // The comparison uses the name as passed while current_animation is lower case, so a
            // mixed-case name always passes through to a restart.
            if (!replay && name == current_animation)
            {
                return true;
            }

            // Speed is 1/scale, so scale 0.5 plays twice as fast; 0 is turned into 0.01, giving
            // speed 100 in place of a division by zero.
            if (scale == 0.0f)
            {
                scale = 0.01f;
            }
            // Any new play request ends a freeze started by FreezeAnimation.
            is_anim_freezing = 0;
            string clip_name = null;
            string _name = name.ToLower();
            current_animation = _name;
            // The shortened key leads to the real clip name, which is what the Animation indexer
            // expects.
            if (animation_states.ContainsKey(_name))
            {
                clip_name = animation_states[_name].clip.name;
            }
            else
            {
                // An unknown name still stops whatever was playing and still updates
                // current_animation.
                animation.Stop();
            }

            if (clip_name != null)
            {
                animation[clip_name].speed = 1.0f / scale;
                // time 0 means play once; any other value, including -1, loops, and timing is left
                // to the caller.
                if (time == 0)
                {
                    animation.wrapMode = WrapMode.Once;
                }
                else
                {
                    animation.wrapMode = WrapMode.Loop;
                }
                // replay rewinds all states, so the clip restarts even when it is already playing.
                if (replay)
                {
                    animation.Rewind();
                }
                // The clip to play is set explicitly before Play, which plays the default clip.
                animation.clip = animation[clip_name].clip;
                animation.Play();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Poses the unit at a fraction of a clip and then lets Updated stop playback; the unit's
        /// wing, if it has one, is frozen as well.
        /// </summary>
        public void FreezeAnimation(string name = null, float percent = 0.0f)
        {
            if (!animation)
            {
                return;
            }

            // The wing's freeze call is made only when the WingComponent and its wing node both
            // exist.
            WingComponent wing_com = Entity.GetComponent<WingComponent>();
            if (wing_com && wing_com.wing_node)
            {
                wing_com.FreezeAnimation();
            }

            if (name != null)
            {
                string clip_name = null;
                string _name = name.ToLower();
                current_animation = _name;
                if (animation_states.ContainsKey(_name))
                {
                    clip_name = animation_states[_name].clip.name;
                }
                else if (animation_states.ContainsKey("daiji1"))
                {
                    // An unknown name falls back to the "daiji1" clip; when that is missing too,
                    // only the freeze counter is set.
                    clip_name = animation_states["daiji1"].clip.name;
                }

                if (clip_name != null)
                {
                    animation.clip = animation[clip_name].clip;
                    animation.Play();
                    // percent is clamped to 0..1 of the clip length, so 0.5 on a 2-second clip
                    // samples the pose at 1 second.
                    animation[clip_name].time = animation.clip.length * Mathf.Clamp01(percent);
                    // Enabling the state, sampling and then disabling it applies that one pose
                    // without letting the clip advance.
                    animation[clip_name].enabled = true;
                    animation.Sample();
                    animation[clip_name].enabled = false;
                }
            }
            // Updated raises this on each call and stops the Animation on the third call after
            // this one.
            is_anim_freezing = 1;
        }

        /// <summary>
        /// Picks the enemy with the lowest score not above 400; on a tie the later actor in
        /// FightManager's list wins because the comparison is &gt;=.
        /// </summary>
        private DomeUnitCore FindTarget(Skill skill)
        {
            DomeUnitCore ret = null;

            LinkedListNode<DomeUnitCore> list_node = FightManager.Instance.Actors.First;
            // Scores are squared distances plus band penalties. With max_attack_dis 5 (25
            // squared): an enemy at squared distance 20 within the correction angle scores 20, one
            // at 60 scores 160, one at 150 within the angle scores 350, and one at 150 outside the
            // angle keeps 500 and is never chosen.
            float nearst_dis = 400;
            while (list_node != null)
            {
                DomeUnitCore item = list_node.Value;
                if (!item.IsDead && item.CombatPart != null)
                {
                    // While this unit is in a safe zone, player units are never targeted.
                    if (unit.IsInSafeZone && item.uType == EUnitType.EPlayer)
                    {
                        list_node = list_node.Next;
                        continue;
                    }
                    // Only units of another camp are considered; dead units and units with no
                    // CombatPart were skipped above.
                    if (item.bCamp != unit.bCamp)
                    {
                        Vector2 to_target_dis = new Vector2(item.Transform.position.x - transform.position.x, item.Transform.position.z - transform.position.z);
                        float dis = to_target_dis.sqrMagnitude;
                        // Units farther than three times max_attack_dis (nine times the squared
                        // range) are skipped.
                        if (dis > (skill.max_attack_dis * skill.max_attack_dis * 9))
                        {
                            list_node = list_node.Next;
                            continue;
                        }

                        // 500 is above the starting limit of 400, so a unit whose score is not
                        // lowered below can never be picked.
                        float treat = 500;
                        float angle = AngleWithTarget(item.Transform.position);
                        // Within twice the range: inside the range and inside the angle gives the
                        // bare distance, anything else in this band adds 100.
                        if (dis <= (skill.max_attack_dis * skill.max_attack_dis * 4))
                        {
                            if (dis < skill.max_attack_dis * skill.max_attack_dis && angle < Config.CLOSE_ATTACK_CORRECTION_ANGLE)
                            {
                                treat = dis;
                            }
                            else
                            {
                                treat = 100 + dis;
                            }
                        }
                        else
                        {
                            // Between two and three times the range, only units inside the
                            // correction angle score, at 200 plus the squared distance.
                            if (angle < Config.CLOSE_ATTACK_CORRECTION_ANGLE)
                            {
                                treat = 200 + dis;
                            }
                        }

                        // nearst_dis doubles as the running best score and the limit a later unit
                        // must meet.
                        if (nearst_dis >= treat)
                        {
                            ret = item;
                            nearst_dis = treat;
                        }
                    }
                }
                list_node = list_node.Next;
            }

            return ret;
        }

        /// <summary>
        /// Gives the horizontal angle from the unit's forward to the target, from 0 to 180 degrees,
        /// ignoring height on both vectors.
        /// </summary>
        private float AngleWithTarget(Vector3 goalPos)
        {
            Vector3 target_Dir = goalPos - transform.position;
            Vector3 forword = transform.forward;
            forword.y = 0;
            target_Dir.y = 0;
            //与水平面许平行,在计算时我们消去y轴的影响
            return Vector3.Angle(forword, target_Dir.normalized);
        }

        /// <summary>
        /// Works out the time, move and rotate flags of the action the next PlaySkill would play,
        /// without changing any state; returns false if the skill is null or no suitable action is
        /// found.
        /// </summary>
        public bool PreCheckSkillAction(ref AttackData attack_data)
        {
            Skill skill = attack_data.skillData;
            if (skill == null)
            {
                return false;
            }

            LinkedListNode<ActionHelper> action_helper_node = null;
            // Same skill still active: the answer is the first action after the current one that
            // is not can_skip; if none exists, the search continues with the cache.
            if (current_skill_helper != null && current_skill_helper.skill == skill && current_skill_helper.current_action_pointer != null)
            {
                action_helper_node = current_skill_helper.NextActionNode;
                while (action_helper_node != null)
                {
                    if (action_helper_node.Value.action.can_skip)
                    {
                        action_helper_node = action_helper_node.Next;
                    }
                    else
                    {
                        attack_data.fTime = action_helper_node.Value.action.time;
                        attack_data.canMove = action_helper_node.Value.action.can_move;
                        attack_data.canRot = action_helper_node.Value.action.can_rot;
                        return true;
                    }
                }
            }
            // The cache lookup mirrors PlaySkill: a stackable skill takes the newest cached helper
            // of that skill, any other skill only the newest cached entry, and only when it is the
            // same skill.
            if (cached_skill_helper.Count > 0)
            {
                {
                    SkillHelper last = null;
                    if (skill.can_stack)
                    {
                        last = cached_skill_helper.FindLast(delegate (SkillHelper item)
                        {
                            return item.skill == skill;
                        });
                    }
                    else
                    {
                        // For a skill that cannot stack, only the newest cached entry counts, so
                        // an older entry of the same skill is ignored.
                        last = cached_skill_helper[cached_skill_helper.Count - 1];
                        if (last.skill != skill)
                        {
                            last = null;
                        }
                    }
                    if (last && last.current_action_pointer)
                    {
                        ActionHelper last_ah = last.current_action_pointer;
                        Action last_ac = last_ah.action;
                        action_helper_node = last.NextActionNode;
                        // The combo restarts when there is no next action or the window has
                        // passed. Example: the last action's time is 0.5, the next action's
                        // click_valid_time is 0.3 and it started at t=10, so a click at 10.7
                        // continues and one at 10.9 restarts.
                        if (action_helper_node == null || Time.time - last_ah.start_time > (action_helper_node.Value.action.click_valid_time + last_ac.time))
                        {
                            for (int i = 0; i < skill.actions.Count; i++)
                            {
                                if (!skill.actions[i].can_skip)
                                {
                                    attack_data.fTime = skill.actions[i].time;
                                    attack_data.canMove = skill.actions[i].can_move;
                                    attack_data.canRot = skill.actions[i].can_rot;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // Inside the window: skip can_skip actions after the cached pointer
                            // and report the first real one.
                            while (action_helper_node != null)
                            {
                                if (action_helper_node.Value.action.can_skip)
                                {
                                    action_helper_node = action_helper_node.Next;
                                }
                                else
                                {
                                    attack_data.fTime = action_helper_node.Value.action.time;
                                    attack_data.canMove = action_helper_node.Value.action.can_move;
                                    attack_data.canRot = action_helper_node.Value.action.can_rot;
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No usable cached helper: the first action of the skill that is not
                        // can_skip is reported.
                        for (int i = 0; i < skill.actions.Count; i++)
                        {
                            if (!skill.actions[i].can_skip)
                            {
                                attack_data.fTime = skill.actions[i].time;
                                attack_data.canMove = skill.actions[i].can_move;
                                attack_data.canRot = skill.actions[i].can_rot;
                                return true;
                            }
                        }
                    }
                }
            }
            // Fallback when nothing above returned: the first action of the skill that is not
            // can_skip, if the action list exists.
            if (skill.actions != null)
            {
                for (int i = 0; i < skill.actions.Count; i++)
                {
                    if (!skill.actions[i].can_skip)
                    {
                        attack_data.fTime = skill.actions[i].time;
                        attack_data.canMove = skill.actions[i].can_move;
                        attack_data.canRot = skill.actions[i].can_rot;
                        return true;
                    }
                }
            }

            // Reached when the skill has no actions, or all of them are can_skip and the paths
            // above found none.
            return false;
        }

        /// <summary>
        /// Chooses which SkillHelper and which action to play for a new combat action, then plays
        /// it, or resets to idle if no action is left to play.
        /// </summary>
        public void PlaySkill(CombatAction combatAction)
        {
            if (current_status == ActorStatus.PlayDeath)
            {
                return;
            }

            // Stored before any branch, so every path below, including the early returns, leaves
            // this combatAction current.
            this.combatAction = combatAction;

            // A set action_baseid names the exact action to play, so the pointer is moved to it
            // rather than chosen by combo rules.
            if (combatAction.action_baseid != -1)
            {
                // When the active helper is on the same skill at a lower baseid, it is advanced in
                // place; otherwise a fresh helper is built and moved forward to the action.
                if (current_skill_helper != null
                    && current_skill_helper.skill == combatAction.skill
                    && current_skill_helper.current_action_pointer != null
                    && current_skill_helper.current_action_pointer.action.baseid < combatAction.action_baseid)
                {
                    // Stops at the matching baseid, or when the pointer runs out, in which case
                    // the end of this method falls through to ResetStatus.
                    while (current_skill_helper.current_action_pointer != null
                        && current_skill_helper.current_action_pointer.action.baseid != combatAction.action_baseid)
                    {
                        current_skill_helper.SwitchToNextAction();
                    }
                }
                else
                {
                    _NewSkillAndAction(combatAction.skill, combatAction.skill_id,
                        combatAction.attack_id, combatAction.action_baseid, combatAction.has_target_pos, combatAction.target_pos);
                }
            }
            else if (current_skill_helper != null
                && current_skill_helper.skill == combatAction.skill
                && current_skill_helper.current_action_pointer != null
                && current_skill_helper.current_action_pointer.action.can_skip)
            {
                // The current action is can_skip, so it is ended at once with the end hooks and
                // the next action is played under the new attack id.
                if (FightManager.Instance.OnPlayActionEnd != null)
                {
                    FightManager.Instance.OnPlayActionEnd(current_skill_helper.current_action_pointer,
                        current_skill_helper.NextAction);
                }
                if (OnPlayActionEnd != null)
                {
                    OnPlayActionEnd(current_skill_helper.current_action_pointer,
                        current_skill_helper.NextAction);
                }
                current_skill_helper.attack_id = combatAction.attack_id;
                current_skill_helper.SwitchToNextAction();
            }
            else if (current_status != ActorStatus.Free && current_action != null)
            {
                // A non-skippable action of some skill is still running, so nothing new starts.
                return;
            }
            else
            {
                // A different skill takes over: the old helper is cached only when its skill can
                // stack, and is otherwise discarded.
                if (current_skill_helper != null && current_skill_helper.skill != combatAction.skill)
                {
                    if (current_skill_helper.skill.can_stack)
                    {
                        cached_skill_helper.Add(current_skill_helper);
                    }
                    current_skill_helper = null;
                }

                // The cache is searched for the same skill with the rules used in
                // PreCheckSkillAction.
                if (cached_skill_helper.Count > 0)
                {
                    SkillHelper last = null;
                    if (combatAction.skill.can_stack)
                    {
                        last = cached_skill_helper.FindLast(delegate (SkillHelper item)
                        {
                            return item.skill == combatAction.skill;
                        });
                    }
                    else
                    {
                        last = cached_skill_helper[cached_skill_helper.Count - 1];
                        if (last.skill != combatAction.skill)
                        {
                            last = null;
                        }
                    }
                    // A matched cached helper is taken out of the cache whether the combo resumes
                    // or a new helper replaces it.
                    if (last)
                    {
                        ActionHelper last_ah = last.current_action_pointer;
                        ActionHelper next_ah = last.NextAction;
                        // Same window rule as PreCheckSkillAction: elapsed time since the cached
                        // action started is checked against the next action's click_valid_time
                        // plus the cached action's time; a missing pointer or next action also
                        // forces a new helper.
                        if (!last_ah || next_ah == null || Time.time - last_ah.start_time > (next_ah.action.click_valid_time + last_ah.action.time))
                        {
                            _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                        }
                        else
                        {
                            // Resuming reuses the cached helper under the new attack id and moves
                            // to its next action.
                            current_skill_helper = last;
                            current_skill_helper.attack_id = combatAction.attack_id;
                            current_skill_helper.SwitchToNextAction();
                        }
                        cached_skill_helper.Remove(last);
                    }
                    else
                    {
                        _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                    }
                }
                else
                {
                    _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                }
            }

            // The attack id is stamped both on the component and on the action, so hits from this
            // action carry the number of the request that started it.
            if (current_skill_helper != null && current_skill_helper.current_action_pointer != null)
            {
                //记录下来攻击相应的编号
                this.last_attack_id = combatAction.attack_id;
                //赋值动作的编号
                current_skill_helper.current_action_pointer.iAttackNumber = combatAction.attack_id;
                PlayAction(current_skill_helper.current_action_pointer);
            }
            else
            {
                // With no action left to play, the unit returns to Free and idle.
                ResetStatus();
            }
        }

        /// <summary>
        /// Replaces the active helper and fires the FightManager skill hook, then this component's
        /// hook.
        /// </summary>
        private SkillHelper _NewSkill(Skill skill, int id, int attack_id, bool has_target_pos, Vector3 target_pos)
        {
            current_skill_helper = new SkillHelper(skill, unit, id, attack_id, has_target_pos, target_pos);
            if (FightManager.Instance.OnPlaySkill != null)
            {
                FightManager.Instance.OnPlaySkill(current_skill_helper);
            }
            if (OnPlaySkill != null)
            {
                OnPlaySkill(current_skill_helper);
            }
            return current_skill_helper;
        }

        /// <summary>
        /// Builds a helper and steps it forward to the action with action_baseid; if the actions
        /// run out first, the result and current_skill_helper are both null, and no play-skill
        /// hooks fire.
        /// </summary>
        private SkillHelper _NewSkillAndAction(Skill skill, int id, int attack_id, int action_baseid, bool has_target_pos, Vector3 target_pos)
        {
            current_skill_helper = new SkillHelper(skill, unit, id, attack_id, has_target_pos, target_pos);
            // The first comparison reads the helper's starting action pointer, so the helper must
            // start on an action.
            while (current_skill_helper.current_action_pointer.action.baseid != action_baseid)
            {
                current_skill_helper.SwitchToNextAction();
                if (current_skill_helper.current_action_pointer == null)
                {
                    current_skill_helper = null;
                    break;
                }
            }
            return current_skill_helper;
        }

        /// <summary>
        /// Starts death once: records the death animation and plays it now, or leaves it for
        /// UpdateHit when a hit reaction is in progress.
        /// </summary>
        public void PlayDie(FrameDeathSync death)
        {
            // Status is PlayDeath only once PlayDieAnimation has run; a second PlayDie during a
            // deferred death still passes this check.
            if (current_status == ActorStatus.PlayDeath)
                return;
            else
            {
                // beginHide is cleared so UpdateDie starts its hide step afresh for this death.
                is_dying = true;
                beginHide = false;
            }

            // iSmallType 1 takes the crit-death path: the crit visual and "siwang2"; other values
            // take the normal visual and "siwang1".
            if (death.iSmallType == 1)
            {
                if (unit.iCritDeathVisual != null)
                {
                    VisualManager.Instance.PlayEffectBundle(transform, bones, unit.iCritDeathVisual, unit.Controller.radius * unit.fBodyScale);
                    // A non-player unit with a crit-death visual is removed from the scene at
                    // once, without any death animation.
                    if (unit.uType != EUnitType.EPlayer)
                    {
                        DomeSceneCore.Instance.RemoveUnit(Entity.iRealId);
                        return;
                    }
                }
                death_animation = "siwang2";
            }
            else
            {
                if (unit.iNormalDeathVisual != null)
                {
                    VisualManager.Instance.PlayEffectBundle(transform, bones, unit.iNormalDeathVisual, unit.Controller.radius * unit.fBodyScale);
                }
                death_animation = "siwang1";
            }

            // During PlayHit the death animation waits; UpdateHit plays it when is_dying is set
            // and the reaction has finished.
            if (current_status != ActorStatus.PlayHit)
            {
                PlayDieAnimation();
            }
        }

        /// <summary>
        /// The sound comes from the normal death visual on both death paths.
        /// </summary>
        private void PlayDieAnimation()
        {
            if (unit.iNormalDeathVisual != null)
            {
                VisualManager.Instance.PlaySoundEffect(gameObject, unit.iNormalDeathVisual.sound);
            }
            // Set before playing, so Updated routes to UpdateDie from the next frame on.
            current_status = ActorStatus.PlayDeath;
            // time 0 plays the clip once, so UpdateDie sees the Animation stop when it ends.
            PlayAnimation(death_animation, 0.0f, false, 1);
        }

        /// <summary>
        /// Starts one action of a skill: turns toward the target, plays the animation, sets up the
        /// move curve, effects, sounds and bullets, then enters PlayAction and stamps start_time
        /// for UpdateAction.
        /// </summary>
        public void PlayAction(ActionHelper action_helper)
        {
            current_action = action_helper;
            Action action = current_action.action;
            DomeUnitCore target = null;
            if (current_action.skill_helper != null)
            {
                // The unit turns on the first action of a skill, on any action with a trigger
                // mode, or on an untriggered action marked can_turn.
                if (current_action.action_index == 0 || action.triger_mode != TrigerMode.None || (action.triger_mode == TrigerMode.None && action.can_turn))
                {
                    // An explicit target position wins over searching; FindTarget runs only
                    // without one, and its result also aims the bullets below.
                    if (current_action.skill_helper.has_target_pos)
                    {
                        unit.TurnTo(current_action.skill_helper.target_pos);
                    }
                    else
                    {
                        target = FindTarget(current_action.skill_helper.skill);
                        if (target != null)
                        {
                            unit.TurnTo(target.Transform.position);
                        }
                    }
                }
            }
            // currForward is saved so GetCombatActionState can lock movement to this facing when
            // rotation is not allowed.
            if (combatAction != null)
            {
                combatAction.currForward = Entity.Position.Forward;
                last_attack_id = combatAction.attack_id;
            }

            // An action without animation has its time raised to at least offset_e, so the action
            // lasts until the move curve ends; this changes the Action object itself.
            if (action.animation == null || action.animation.Length < 1)
            {
                action.time = Mathf.Max(action.offset_e, action.time);
            }
            string anim_name = action.animation;
            float anim_scale = action.animation_scale;
            // A mount swaps in the mount clip and scales it to the same length. Example: the
            // normal clip is 1.2 s and the mount clip 0.8 s, so scale 1 becomes 1.5 and speed
            // 1/1.5 stretches the 0.8 s clip to 1.2 s.
            if (Entity.HasMount)
            {
                float name_len = AnimationLength(anim_name);
                anim_name = AnimationName.MOUNT_ANIMATION_NAME(anim_name);
                float change_name_len = AnimationLength(anim_name);
                anim_scale *= (name_len / change_name_len);
            }
            // animation_count 1 passes time 0, so the clip plays once; otherwise the action time
            // is passed and the clip loops.
            PlayAnimation(anim_name, action.animation_count == 1.0f ? 0.0f : action.time, true, anim_scale);
            
            

            // A move curve is built only for a non-zero offset with offset_e after offset_s.
            if (action.offset != Vector3.zero && action.offset_e > action.offset_s)
            {
                Vector3 pos = transform.position;

                // The destination is the offset's x and z turned by the unit's rotation and added
                // to its position; offset.y is used as a height, not a direction.
                Vector3 dest_pos = transform.rotation * new Vector3(action.offset.x, 0, action.offset.z) + transform.position;
                RaycastHit raycast_hit;
                // For an arcing move, a ray at the arc's height toward the destination stops the
                // move short of any obstacle by one controller radius.
                if (action.offset.y > 0)
                {
                    Vector3 pos_top = new Vector3(dest_pos.x, transform.position.y + action.offset.y, dest_pos.z);
                    Vector3 pos_start = new Vector3(transform.position.x, pos_top.y, transform.position.z);
                    Vector3 forward_dir = (pos_top - pos_start).normalized;
                    // The ray mask excludes the dynamic layers, so only the remaining layers block
                    // the move.
                    if (Physics.Raycast(pos_start, forward_dir, out raycast_hit, new Vector3(action.offset.x, 0.0f, action.offset.z).magnitude, ~Layers.LAYER_MASK_DYNAMIC))
                    {
                        dest_pos = raycast_hit.point - forward_dir * unit.Controller.radius;
                    }
                }

                // The destination is dropped onto whatever lies up to 100 below it, which lands
                // the move on the ground.
                if (Physics.Raycast(dest_pos, Vector3.down, out raycast_hit, 100.0f, ~Layers.LAYER_MASK_DYNAMIC))
                {
                    dest_pos = raycast_hit.point;
                }
                // The curve starts offset_s seconds from now and lasts offset_e minus offset_s;
                // UpdateMove applies its velocity each frame.
                current_movehelper = new CurveHelper(Time.time + action.offset_s,
                                                        action.offset_e - action.offset_s,
                                                        pos,
                                                        dest_pos,
                                                         action.offset.y);
            }

            // Effects from other players are shown only when FightManager allows it; non-players
            // and the local player always show theirs.
            if (FightManager.ShowOtherPlayerVisualEffect || unit.uType != EUnitType.EPlayer || DomeSceneCore.Instance.LocalPlayerId == unit.iRealId)
            {
                for (int i = 0; i < action.vfx.Count; i++)
                {
                    Transform binding = transform;

                    // The binding name picks a bone; names containing "Clone" fall back to the
                    // Root alias, and any other name uses the unit's transform.
                    if (bones.ContainsKey(action.vfx[i].binding))
                    {
                        binding = bones[action.vfx[i].binding];
                    }
                    else if (action.vfx[i].binding.Contains("Clone"))
                    {
                        binding = bones["Root"];
                    }

                    VisualManager.Instance.PlayVisualEffect(action_helper.skill_helper, binding, action.vfx[i]);
                }
            }
            VisualManager.Instance.PlayShockEffect(gameObject.transform.position, action.shock);
            VisualManager.Instance.PlaySoundEffect(gameObject, action.sfx);
            // "无" marks an action with no bone to hide.
            if (action.hide_bone != T._("无"))
            {
                VisualManager.Instance.PlayHideEffect(gameObject, action);
            }

            // Aim point for bullets: an explicit target position raised to terrain, else the found
            // target, else a point max_attack_dis straight ahead.
            Vector3 target_pos = Vector3.zero;
            if (current_action.skill_helper.has_target_pos)
            {
                target_pos = current_action.skill_helper.target_pos;
                Utils.GetTerrainPos(ref target_pos, 2.0f, 10.0f);
            }
            else if (target && target.Transform)
            {
                target_pos = target.Transform.position;
            }
            else
            {
                target_pos = current_action.skill_helper.skill.max_attack_dis * transform.forward + transform.position;
            }

            for (int i = 0; i < action.bullet_suits.Count; i++)
            {
                for (int j = 0; j < action.bullet_suits[i].emiters.Count; j++)
                {
                    // Emitters of the BaseOnTarget_Follow kind are not started here; every other
                    // emitter is triggered now with the target and aim point.
                    if (action.bullet_suits[i].emiters[j].origin_rule == EmitOriginRule.BaseOnTarget_Follow)
                    {
                        continue;
                    }
                    else
                    {
                        BulletManager.Instance.TriggerEmiter(new EmiterHelper(action.bullet_suits[i].emiters[j],
                                                                        unit,
                                                                        action.bullet_suits[i].bullet,
                                                                        current_action),
                                                                         target,
                                                                         target_pos);
                    }
                }
            }

            // The layer switch lasts until ResetLayer runs from ResetStatus, or from UpdateMove
            // once no shift needs it.
            if (action.ignore_collision)
            {
                unit.BaseGameObject.layer = Layers.LAYER_IGNORE_COLLISION;
            }

            // The status is set before the hooks run, so they see PlayAction.
            current_status = ActorStatus.PlayAction;
            if (FightManager.Instance.OnPlayAction != null)
            {
                FightManager.Instance.OnPlayAction(current_action, target);
            }

            if (Entity.AttackQueue != null)
            {
                Entity.AttackQueue.OnPlayAction(current_action);
            }

            if (OnPlayAction != null)
            {
                OnPlayAction(current_action, target);
            }
            // Stamped last; UpdateAction measures the action's time from this moment.
            current_action.start_time = Time.time;
        }

        /// <summary>
        /// Hit shifts take precedence: while any exist, they advance and the action's curve waits;
        /// otherwise the curve moves the controller until it is done.
        /// </summary>
        public void UpdateMove()
        {
            if (shift_implements.Count > 0)
            {
                bool update_shift = false;
                for (int i = 0; i < shift_implements.Count; i++)
                {
                    // Each shift advances by the frame time; a true result means at least one of
                    // them needs the cleanup below.
                    if (shift_implements[i].doUpdate(Time.deltaTime))
                    {
                        update_shift = true;
                    }
                }
                if (update_shift)
                {
                    // Finished shifts are removed, and the collision layer is restored once no
                    // remaining shift ignores collisions.
                    shift_implements.RemoveAll(delegate (ShiftImplement item)
                    {
                        return item.isDone;
                    });
                    if (!shift_implements.Exists(delegate (ShiftImplement item)
                    {
                        return item.shift.ignore_collision;
                    }))
                    {
                        ResetLayer();
                    }
                }
                // Returns even after the last shift is removed, so the action curve resumes on the
                // next frame.
                return;
            }

            if (current_movehelper == null)
            {
                return;
            }
            // The curve moves the unit only while its object is active, but it is still checked
            // for completion below.
            if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
            {
                unit.Controller.Move(current_movehelper.Velocity);
            }

            if (current_movehelper.IsDone)
            {
                // A curve ending during a hit reaction counts as the end of a shift and fires the
                // shift-end hooks.
                if (current_status == ActorStatus.PlayHit)
                {
                    if (OnShiftEnd != null)
                    {
                        OnShiftEnd(unit);
                    }
                    if (FightManager.Instance.OnShiftEnd != null)
                    {
                        FightManager.Instance.OnShiftEnd(unit);
                    }
                }
                current_movehelper = null;
            }
        }

        /// <summary>
        /// Returns 0 when movement and rotation are both unrestricted, 1 when only rotation is
        /// allowed, and 2 when only movement along the saved facing, written to dir, is allowed.
        /// </summary>
        public int GetCombatActionState(ref Vector3 dir)
        {
            if (combatAction == null)
            {
                return 0;
            }

            // Only AgileCombatAction limits control; any other action, and an agile one that
            // allows neither movement nor rotation, gives 0.
            if (combatAction is AgileCombatAction)
            {
                if (combatAction.canRot)
                {
                    if (combatAction.canMove)
                    {
                        return 0;//可以移动又可以旋转
                    }
                    else
                    {
                        return 1;//不可以移动但是可以旋转
                    }
                }
                else
                {
                    if (combatAction.canMove)
                    {
                        dir = combatAction.currForward;
                        return 2;//不能旋转，可以移动
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Ends the current action once its time has passed and decides what follows: an automatic
        /// chain, a queued attack or the return to idle.
        /// </summary>
        public void UpdateAction()
        {
            if (current_action != null)
            {
                // Example: an action with time 0.6 started at 3.0 keeps running through 3.6 and
                // ends on the first frame after that.
                float delta = Time.time - current_action.start_time;
                if (delta <= current_action.action.time)
                {
                    return;
                }
                // Setting this to null lets the block below run in the same frame.
                current_action = null;
            }

            if (current_action == null)
            {
                if (current_skill_helper != null)
                {
                    // Both end hooks get the finished action and the action that would follow it.
                    ActionHelper next_action = current_skill_helper.NextAction;

                    if (FightManager.Instance.OnPlayActionEnd != null)
                    {
                        FightManager.Instance.OnPlayActionEnd(current_skill_helper.current_action_pointer, next_action);
                    }

                    if (OnPlayActionEnd != null)
                    {
                        OnPlayActionEnd(current_skill_helper.current_action_pointer, next_action);
                    }

                    if (next_action != null)
                    {
                        // An untriggered next action chains on its own; a triggered one waits for
                        // the attack queue.
                        if (next_action.action.triger_mode == TrigerMode.None)
                        {
                            // The previous combat action is finished before the chain continues.
                            if (combatAction != null)
                            {
                                //只有非队列组合的action才会被通知执行结束
                                unit.FinishAction(combatAction);
                                combatAction = null;
                            }

                            //当前action可跳过，直接检查攻击队列
                            if (next_action.action.can_skip)
                            {
                                //接下来的攻击动作为当前skill，触发下一次攻击
                                if (!CheckAttackQueue(current_skill_helper.skill_id, true))
                                {
                                    // A queued attack has been dispatched, so the chain stops
                                    // here; with an empty queue it goes on to play the skippable
                                    // action.
                                    return;
                                }
                            }
                            else
                            {
                                //组合技的非跳步的
                                if (next_action.action.can_move || next_action.action.can_rot)
                                {
                                    // A non-skip chained action gets a new combat action attached
                                    // to the unit, agile when it allows movement or rotation.
                                    combatAction = new AgileCombatAction(unit, current_skill_helper);
                                    combatAction.canMove = next_action.action.can_move;
                                    combatAction.canRot = next_action.action.can_rot;
                                }
                                else
                                {
                                    combatAction = new CombatAction(unit, current_skill_helper);
                                }
                                uint start_frame = (uint)(DomeSceneCore.Instance.iCurrSelfFrameNumber);
                                // Length in frames is ceil(time*10); for example 0.45 s gives 5
                                // frames after the current frame.
                                uint end_frame = (uint)(start_frame + Mathf.CeilToInt(next_action.action.time * 10));
                                unit.AttachAction(combatAction, start_frame, end_frame);
                            }

                            // The chained action takes last_attack_id so its attack number matches
                            // the one that opened the combo.
                            current_skill_helper.SwitchToNextAction();
                            //修复组合技，除了第一个技能外，后面的动作编号与攻击编号同步问题
                            current_skill_helper.current_action_pointer.iAttackNumber = last_attack_id;
                            PlayAction(current_skill_helper.current_action_pointer);
                        }
                        else
                        {
                            // A triggered next action depends on the queue: 0 caches and drops the
                            // helper and runs the queued attack, 1 caches the helper but keeps it
                            // active and runs the queued attack, -1 caches it and returns to idle.
                            int result = Entity.AttackQueue.ExistNextAttack(current_skill_helper.skill_id);
                            switch (result)
                            {
                                // The queued attack belongs to another skill, so this helper is
                                // parked for a later resume.
                                case 0:
                                    {
                                        if (combatAction != null)
                                        {
                                            //只有非队列组合的action才会被通知执行结束
                                            unit.FinishAction(combatAction);
                                            combatAction = null;
                                        }
                                        cached_skill_helper.Add(current_skill_helper);
                                        current_skill_helper = null;
                                        Entity.AttackQueue.DoNextAttack();
                                    }
                                    break;
                                // In this case current_skill_helper stays set while also being in
                                // the cache, so the queued attack can continue the same helper.
                                case 1:
                                    {
                                        if (combatAction != null)
                                        {
                                            //只有非队列组合的action才会被通知执行结束
                                            unit.FinishAction(combatAction);
                                            combatAction = null;
                                        }
                                        cached_skill_helper.Add(current_skill_helper);
                                        Entity.AttackQueue.DoNextAttack();
                                    }
                                    break;
                                // Nothing is queued, so the combo is parked in the cache and the
                                // unit goes idle.
                                case -1:
                                    {
                                        cached_skill_helper.Add(current_skill_helper);
                                        current_skill_helper = null;
                                        ResetStatus();
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The skill has no more actions: its combat action is finished and the
                        // queue is checked before going idle.
                        if (combatAction != null)
                        {
                            //只有非队列组合的action才会被通知执行结束
                            unit.FinishAction(combatAction);
                            combatAction = null;
                        }
                        //技能结束，直接检查攻击队列
                        if (!CheckAttackQueue(current_skill_helper.skill_id))
                        {
                            // A queued attack has been dispatched and takes over.
                            return;
                        }
                        // With the skill complete, the helper is not kept for later combo
                        // resumption.
                        cached_skill_helper.Remove(current_skill_helper);
                        current_skill_helper = null;
                        ResetStatus();
                    }
                }
                else
                {
                    // No skill helper remains, so the unit returns to idle.
                    ResetStatus();
                }
            }
        }

        /// <summary>
        /// Returns true only when the queue has no follow-up, after clearing it; false means a
        /// queued attack was dispatched and the caller must stop.
        /// </summary>
        private bool CheckAttackQueue(int skill_id, bool skip_action = false)
        {
            int result = Entity.AttackQueue.ExistNextAttack(skill_id);
            switch (result)
            {
                // 0: the helper is cached and dropped before the queued attack runs.
                case 0:
                    cached_skill_helper.Add(current_skill_helper);
                    current_skill_helper = null;
                    Entity.AttackQueue.DoNextAttack();
                    return false;
                // 1: the helper stays active; with skip_action its pointer first moves past the
                // skippable next action.
                case 1:
                    if (skip_action)
                    {
                        current_skill_helper.SwitchToNextAction();
                    }
                    Entity.AttackQueue.DoNextAttack();
                    return false;
                // -1 and any other value are treated as an empty queue.
                case -1:
                default:
                    Entity.AttackQueue.Clear();
                    return true;
            }
        }

        /// <summary>
        /// Captures the current _RimColor of every rim-light material as the colour to restore
        /// after a flash; materials not seen in Activated are added to the restore map but not to
        /// the flash list.
        /// </summary>
        public void ResetRimColor()
        {
            SkinnedMeshRenderer[] meshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            foreach (SkinnedMeshRenderer skinnedmesh in meshes)
            {
                foreach (Material mat in skinnedmesh.materials)
                {
                    if (mat.shader.name.ToLower().Contains("rimlight"))
                    {
                        // Existing entries are overwritten and new ones added, so repeat calls do
                        // not throw.
                        if (rimLightMaterial.ContainsKey(mat))
                        {
                            rimLightMaterial[mat] = mat.GetColor("_RimColor");
                        }
                        else
                        {
                            rimLightMaterial.Add(mat, mat.GetColor("_RimColor"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unit to Free: it fires a pending specified-animation callback, finishes the
        /// combat action and shock affair, clears the attack queue, plays idle if needed and
        /// restores the layer.
        /// </summary>
        public void ResetStatus()
        {
            // Clearing is_dying here means a death must be started again by PlayDie.
            is_dying = false;
            // 出生动画被打断(受击)时，结束回调在恢复时补发
            if (OnPlaySpecifiedAnimationEnd != null)
            {
                // The callback is cleared before it runs, so a callback that calls back into this
                // component cannot fire it twice.
                PlaySpecifiedAnimationEndDelegate end = OnPlaySpecifiedAnimationEnd;
                OnPlaySpecifiedAnimationEnd = null;
                end();
            }
            if (combatAction != null)
            {
                //只有非队列组合的action才会被通知执行结束
                unit.FinishAction(combatAction);
                combatAction = null;
            }

            if (shockAffair != null)
            {
                unit.FinishAffair(shockAffair);
                shockAffair = null;
            }

            if (Entity.AttackQueue != null)
            {
                Entity.AttackQueue.Clear();
            }
            // Idle is played only when the unit was not already Free.
            if (current_status != ActorStatus.Free)
            {
                PlayIdle(false, 1f);
                current_status = ActorStatus.Free;
            }
            // Always run, so any ignore-collision layer from an action or shift is undone.
            ResetLayer();
        }

        /// <summary>
        /// Runs for every hit: flashes the rim materials, plays the unit's own hit bundle, then the
        /// hit's effect, sound and shake when a Hit is given.
        /// </summary>
        public void PlayHitVisualEffect(Hit hit)
        {
            // The flash colour overwrites the rim colour at once; Updated restores the saved
            // colours 0.2 seconds after flash_time.
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetColor("_RimColor", flash_color);
            }
            flash_time = Time.time;

            // The unit's hit bundle plays even when hit is null.
            if (unit.iHitVisual != null)
            {
                VisualManager.Instance.PlayEffectBundle(transform, bones, unit.iHitVisual, unit.Controller.radius * unit.fBodyScale);
            }

            if (hit == null)
            {
                return;
            }
            if (hit.visual_effect.asset != null
                    && hit.visual_effect.asset != null
                    && hit.visual_effect.asset.Length > 0)
            {
                // Binding order: the "无" or "不绑定" markers and names containing "(Clone)" use the
                // root; a known bone is used directly; otherwise the first spine bone found is
                // used, and failing that the root.
                Transform parent = transform;
                if (hit.visual_effect.binding == T._("无") || hit.visual_effect.binding == T._("不绑定"))
                {
                    parent = transform;
                }
                else if (bones.ContainsKey(hit.visual_effect.binding))
                {
                    parent = bones[hit.visual_effect.binding];
                }
                else if (hit.visual_effect.binding.Contains("(Clone)"))
                {
                    parent = transform;
                }
                else if (bones.ContainsKey("Bip001 Spine1"))
                {
                    parent = bones["Bip001 Spine1"];
                }
                else if (bones.ContainsKey("Bip001 Spine"))
                {
                    parent = bones["Bip001 Spine"];
                }
                // The effect is sized by twice the controller radius.
                VisualManager.Instance.PlayVisualEffect(null, parent, hit.visual_effect, unit.Controller.radius * 2);
            }
            VisualManager.Instance.PlaySoundEffect(gameObject, hit.sound_effect);
            VisualManager.Instance.PlayShockEffect(gameObject.transform.position, hit.shock_effect);
        }

        /// <summary>
        /// Applies a hit whose shift destination is given: turns the unit, starts the shifts toward
        /// dst_pos, plays the fly or stiff reaction and attaches a shock affair for its length.
        /// </summary>
        public CurveHelper PlayShift(Hit source_hit, Vector3 hit_pos, Vector3 dst_pos, DomeUnitCore attacker)
        {
            if (current_status == ActorStatus.PlayDeath)
                return null;

            PlayHitVisualEffect(source_hit);

            // HitAnim.None shows the effect only, with no shift, animation or status change.
            if (source_hit.anim == HitAnim.None)
            {
                return null;
            }

            // Pending attacks and managed movement are cancelled before the reaction starts.
            Entity.AttackQueue.Clear();
            DomeSceneCore.Instance.moveManager.RemoveUnit(Entity.iRealId);

            HitHelper hithelper = new HitHelper(source_hit, Time.time);
            hithelper.unit = unit;
            // While carrying out an action the unit keeps its facing; otherwise it turns along the
            // direction from hit_pos to dst_pos.
            if (current_status != ActorStatus.PlayAction)
            {
                unit.TurnToDir(dst_pos - hit_pos);
            }
            Hit hit = source_hit;
            float time_max = 0;

            // Towers, safe zones, statues and inactive objects get no displacement, though they
            // still play the reaction animation.
            if (unit.uType != EUnitType.ETower&&
               unit.uType != EUnitType.ESafeZone&&
                unit.uType != EUnitType.EStatue&&
                unit.BaseGameObject != null &&
                unit.BaseGameObject.activeSelf)
            {
                for (int i = 0; i < hit.shifts.Count; i++)
                {
                    time_max = Mathf.Max(time_max, hit.shifts[i].time);
                    if (hit.shifts[i].ignore_collision)
                    {
                        unit.BaseGameObject.layer=Layers.LAYER_IGNORE_COLLISION;
                    }
                    // Each shift aims at dst_pos, and time_max ends up as the longest shift
                    // duration.
                    ShiftImplement impl = hit.shifts[i].CreateImplemention(unit, attacker, dst_pos);
                    impl.start();
                    shift_implements.Add(impl);
                }
            }

            // time_max then grows by the lengths of the follow-up clips UpdateHit will play, so
            // the shock affair covers the whole reaction.
            switch (hit.anim)
            {
                case HitAnim.Fly:
                    // Fly adds the "daodi" and "qishen" lengths; for example, a 0.4 s shift with a
                    // 0.8 s and a 1.0 s clip gives 2.2 s.
                    PlayAnimation("fukong", 0, true, hit.anim_scale); //播放上抛动作
                    if (animation_states.ContainsKey("daodi"))
                    {
                        time_max += animation_states["daodi"].clip.length;
                    }
                    if (animation_states.ContainsKey("qishen"))
                    {
                        time_max += animation_states["qishen"].clip.length; //起身动作
                    }
                    current_hithelper = hithelper;
                    current_action = null;
                    current_status = ActorStatus.PlayHit;
                    break;
                case HitAnim.Stiff:
                    // "shouji2" is tried first and "shouji1" only if it is missing.
                    if (!PlayAnimation("shouji2", 0, true, hit.anim_scale))
                    {
                        PlayAnimation("shouji1", 0, true, hit.anim_scale);  //播放受击动作
                    }
                    // current_animation holds whichever stiff name was tried last, so this looks
                    // up the "_hui" clip that UpdateHit will play next.
                    string stiff_name = current_animation + "_hui";
                    if (animation_states.ContainsKey(stiff_name))
                    {
                        time_max += animation_states[stiff_name].clip.length;
                    }
                    current_hithelper = hithelper;
                    current_action = null;
                    current_status = ActorStatus.PlayHit;
                    break;
            }

            // A shock affair still running is finished before it is replaced.
            if (shockAffair != null)
            {
                unit.FinishAffair(shockAffair);
            }
            shockAffair = new ShockAffair();
            uint affair_start_number = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            // Frames are ceil(time_max*10); the 2.2 s example gives 22 frames.
            uint affair_end_number = (uint)(affair_start_number + Mathf.CeilToInt(time_max * 10));
            unit.AttachAffair(shockAffair, affair_start_number, affair_end_number);

            if (FightManager.Instance.OnPlayHit != null)
            {
                FightManager.Instance.OnPlayHit(hithelper);
            }
            if (OnPlayHit != null)
            {
                OnPlayHit(hithelper);
            }
            // Returns current_movehelper, which this method does not set.
            return current_movehelper;
        }

        //播放打击效果
        public HitHelper PlayHit(Hit hit, DomeUnitCore attacker, int attack_number, int bullet_index, Bullet bullet, Emiter emiter, bool triger_shifts = false)
        {
            // Dead units ignore hits; every other hit shows its effects, and only hits with an
            // animation build a HitHelper.
            if (current_status == ActorStatus.PlayDeath)
                return null;

            PlayHitVisualEffect(hit);

            // HitAnim.None stops after the visuals and returns null, so no hooks fire.
            if (hit.anim == HitAnim.None)
            {
                return null;
            }

            // The helper records who hit, with which attack number, bullet and emitter, for the
            // hit hooks.
            HitHelper hithelper = new HitHelper(hit, Time.time);
            hithelper.unit = unit;
            hithelper.attacker = attacker;
            hithelper.attack_number = attack_number;
            hithelper.bullet = bullet;
            hithelper.emiter = emiter;
            hithelper.bullet_index = bullet_index;

            // Without triger_shifts, or on towers and mechanisms, no shift, animation or status
            // change happens; only the hooks fire.
            if (!triger_shifts ||
                unit.uType == EUnitType.ETower ||
                unit.uType == EUnitType.EMechansiam)
            {
            }
            else
            {
                // A hit with shifts cancels queued attacks and managed movement first.
                unit.AttackQueue.Clear();
                DomeSceneCore.Instance.moveManager.RemoveUnit(unit.iRealId);

                HitHelper prev_hithelper = null;
                // A hit reaction already in progress is noted, so a new hit can extend it.
                if (current_status == ActorStatus.PlayHit && current_hithelper != null)
                {
                    prev_hithelper = current_hithelper;
                }
                // The direction to the attacker is flattened; a missing attacker or zero length
                // keeps the current rotation.
                Vector3 dir = Vector3.zero;
                if (attacker)
                {
                    dir = new Vector3(attacker.Transform.position.x - transform.position.x, 0, attacker.Transform.position.z - transform.position.z);
                }
                Quaternion rotation = transform.rotation;
                if (dir.sqrMagnitude > 0.0f)
                {
                    rotation = Quaternion.LookRotation(dir);
                }

                // Free units turn to face the attacker; units carrying out an action keep their
                // facing.
                switch (current_status)
                {
                    case ActorStatus.Free:
                        transform.rotation = rotation;
                        break;
                    case ActorStatus.PlayAction:
                        break;
                    case ActorStatus.PlayDeath:
                        return null;
                    // A unit already airborne from a previous hit with shifts still running is
                    // kept in the air: the Hit is copied and forced to Fly, so the shared Hit data
                    // is not changed.
                    case ActorStatus.PlayHit:
                        if (prev_hithelper != null && !unit.Controller.isGrounded
                                    && shift_implements.Count > 0)
                        {
                            hithelper.hit = new Hit(hithelper.hit);
                            hithelper.hit.anim = HitAnim.Fly;
                        }
                        else
                        {
                            transform.rotation = rotation;
                        }
                        break;
                }

                //计算位移实施
                hithelper.triger_shift = true;
                // shift_start and shift_end give hook handlers the displacement's endpoints.
                hithelper.shift_start = transform.position;
                float time_max = 0;
                for (int i = 0; i < hit.shifts.Count; i++)
                {
                    time_max = Mathf.Max(time_max, hit.shifts[i].time);
                    if (hit.shifts[i].ignore_collision)
                    {
                        unit.BaseGameObject.layer = Layers.LAYER_IGNORE_COLLISION;
                    }
                    // Unlike PlayShift, no destination is passed, so each shift's implementation
                    // works out its own target.
                    ShiftImplement impl = hit.shifts[i].CreateImplemention(unit, hithelper.attacker);
                    impl.start();
                    // With several shifts, shift_end ends up as the last one's target.
                    hithelper.shift_end = impl.target;
                    shift_implements.Add(impl);
                }

                // The possibly forced animation on the copy decides the reaction, not the original
                // hit.
                switch (hithelper.hit.anim)
                {
                    case HitAnim.Fly:
                        PlayAnimation("fukong", 0, true, hithelper.hit.anim_scale); //播放上抛
                        if (animation_states.ContainsKey("daodi"))
                        {
                            time_max += animation_states["daodi"].clip.length;
                        }
                        if (animation_states.ContainsKey("qishen"))
                        {
                            time_max += animation_states["qishen"].clip.length; //起身动作
                        }
                        current_hithelper = hithelper;
                        current_action = null;
                        current_status = ActorStatus.PlayHit;
                        break;
                    case HitAnim.Stiff:
                        if (!PlayAnimation("shouji2", 0, true, hithelper.hit.anim_scale))
                        {
                            PlayAnimation("shouji1", 0, true, hithelper.hit.anim_scale);  //播放受击动作
                        }
                        string stiff_name = current_animation + "_hui";
                        if (animation_states.ContainsKey(stiff_name))
                        {
                            time_max += animation_states[stiff_name].clip.length;
                        }
                        current_hithelper = hithelper;
                        current_action = null;
                        current_status = ActorStatus.PlayHit;
                        break;
                }

                if (shockAffair != null)
                {
                    unit.FinishAffair(shockAffair);
                }
                shockAffair = new ShockAffair();
                uint affair_start_number = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
                // Same frame span rule as PlayShift: ceil(time_max*10) frames from the current
                // frame.
                uint affair_end_number = (uint)(affair_start_number + Mathf.CeilToInt(time_max * 10));
                unit.AttachAffair(shockAffair, affair_start_number, affair_end_number);
            }

            if (FightManager.Instance.OnPlayHit != null)
            {
                FightManager.Instance.OnPlayHit(hithelper);
            }
            if (OnPlayHit != null)
            {
                OnPlayHit(hithelper);
            }
            return hithelper;
        }

        /// <summary>
        /// Steps the hit reaction from one animation to the next as clips finish and shifts end,
        /// then plays death if is_dying is set, or resets to idle.
        /// </summary>
        public void UpdateHit()
        {
            if (current_hithelper == null || !animation)
            {
                return;
            }
            // Fly runs fukong, xialuo, daodi and qishen; Stiff runs shouji and its "_hui" version;
            // None just waits for the shifts to end.
            switch (current_hithelper.hit.anim)
            {
                case HitAnim.Fly:
                    // With the shifts finished, each clip hands over to the next when it stops
                    // playing.
                    if (shift_implements.Count < 1)
                    {
                        switch (current_animation)
                        {
                            // The launch clip has finished on the ground, so the unit drops to
                            // "daodi".
                            case "fukong":
                                if (!animation.isPlaying)
                                {
                                    PlayAnimation("daodi", 0.0f, false);
                                }
                                break;
                            // After lying down, a dying unit plays death; any other unit gets up
                            // with "qishen".
                            case "daodi":
                                if (!animation.isPlaying)
                                {
                                    if (is_dying)
                                    {
                                        PlayDieAnimation();
                                        return;
                                    }
                                    PlayAnimation("qishen", 0.0f, false);
                                }
                                break;
                            // The looping fall clip is left as soon as the shifts end.
                            case "xialuo":
                                PlayAnimation("daodi", 0.0f, false);
                                break;
                            // Getting up finishes the reaction; the early return skips the outer
                            // break.
                            case "qishen":
                                if (!animation.isPlaying)
                                {
                                    ResetStatus();
                                }
                                return;
                            // Any other clip, for example a missing one, ends the reaction at
                            // once.
                            default:
                                if (is_dying)
                                {
                                    PlayDieAnimation();
                                    return;
                                }
                                ResetStatus();
                                return;
                        }
                    }
                    else
                    {
                        // While shifts still run, touching the ground switches to "daodi"; replay
                        // is false, so it does not restart every frame.
                        if (unit.Controller.isGrounded)
                        {
                            PlayAnimation("daodi", 0.0f, false);
                        }
                        else
                        {
                            // Still airborne after the launch clip ends: "xialuo" loops, because
                            // its time of -1 is non-zero.
                            if (!animation.isPlaying)
                            {
                                switch (current_animation)
                                {
                                    case "fukong":
                                        PlayAnimation("xialuo", -1, false);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                // Stiff waits for the shifts and the clip, plays the "_hui" version if one exists,
                // and resets after that.
                case HitAnim.Stiff:
                    if (shift_implements.Count < 1)
                    {
                        // "shouji1_hui" still contains "shouji", so the "_hui" clip is also
                        // handled here.
                        if (current_animation.Contains("shouji"))
                        {
                            if (!animation.isPlaying)
                            {
                                if (is_dying)
                                {
                                    PlayDieAnimation();
                                    return;
                                }
                                // Not yet in the "_hui" version: play it, or reset when the unit
                                // has none.
                                if (!current_animation.Contains("hui"))
                                {
                                    // replay defaults to false and time to 0, so the "_hui" clip
                                    // plays once.
                                    if (!PlayAnimation(current_animation + "_hui"))
                                    {
                                        ResetStatus();
                                    }
                                }
                                else
                                {
                                    ResetStatus();
                                }
                            }
                        }
                        else
                        {
                            if (is_dying)
                            {
                                PlayDieAnimation();
                                return;
                            }
                            ResetStatus();
                        }
                    }
                    break;
                // HitAnim.None: the reaction ends as soon as no shifts remain.
                case HitAnim.None:
                    if (shift_implements.Count < 1)
                    {
                        if (is_dying)
                        {
                            PlayDieAnimation();
                            return;
                        }
                        ResetStatus();
                    }
                    break;
            }
        }

        /// <summary>
        /// Set once hiding has started, so the next frames wait for the fade instead of starting it
        /// again; PlayDie clears it.
        /// </summary>
        private bool beginHide = false;
        /// <summary>
        /// Once the death clip stops, a non-player unit is hidden and then removed; player units
        /// stay in place.
        /// </summary>
        public void UpdateDie(DomeSceneCore scene)
        {
            if (animation == null)
            {
                return;
            }
            //动画播放结束
            if (!animation.isPlaying)
            {
                //待机
                if (unit.uType == EUnitType.EPlayer)
                {
                    // Players keep their last death pose and are never removed here.
                    return;
                }
                //主角不是在合并的主堆栈已经删除了，所以不会执行到这里
                if (!beginHide)
                {
                    // Hide(true) starting returns and waits; if it fails, the unit is removed at
                    // once.
                    if (Entity is DomeUnitCore)
                    {
                        if ((Entity as DomeUnitCore).Hide(true))
                        {
                            beginHide = true;
                            return;
                        }
                        else
                        {
                            DomeSceneCore.Instance.RemoveUnit(Entity.iRealId);
                        }
                    }
                    else
                    {
                        DomeSceneCore.Instance.RemoveUnit(Entity.iRealId);
                    }
                }

                // After hiding has started, the unit is removed once its transparency state
                // reports 1.
                if (Entity.RoleTransparent.CurrState == 1)
                {
                    DomeSceneCore.Instance.RemoveUnit(Entity.iRealId);
                }
            }
        }

        /// <summary>
        /// Per-frame driver: freeze counter, flash restore, shifts and move curve, then the handler
        /// for the current status, and gravity only when the handler lets it through.
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            // Nothing runs while the unit has no character controller.
            if (!unit.Controller)
            {
                return;
            }

            // Counts 1, then 2, then 3; at 3 the Animation is stopped on every frame until
            // PlayAnimation resets the counter.
            switch (is_anim_freezing)
            {
                case 0:
                    break;
                case 3:
                    animation.Stop();
                    break;
                default:
                    is_anim_freezing++;
                    break;
            }

            // The flash lasts 0.2 s; each saved rim colour is then restored and the timer cleared.
            if (flash_time != -1 && Time.time - flash_time > 0.2f)
            {
                foreach (KeyValuePair<Material, Color> item in rimLightMaterial)
                {
                    item.Key.SetColor("_RimColor", item.Value);
                }
                flash_time = -1;
            }

            // 位移实施都是要处理的
            UpdateMove();
            // UpdateMove above always runs, so hit shifts advance whatever the status.
            switch (current_status)
            {
                case ActorStatus.PlayAction:
                    UpdateAction();
                    // Gravity is applied during an action only when the action still exists and
                    // has no arc height, since an arcing move sets the height itself.
                    if (current_action && current_action.action != null && current_action.action.offset.y == 0) break;
                    return;
                case ActorStatus.PlayHit:
                    UpdateHit();
                    return;
                case ActorStatus.PlayDeath:
                    UpdateDie(scene);
                    return;
                case ActorStatus.PlaySpecifiedAnimation:
                    UpdateSpecifiedAnimation();
                    return;
            }

            //不产生重力
            if (unit.uType != EUnitType.ETower &&
                unit.uType != EUnitType.ESafeZone &&
                 unit.uType != EUnitType.EStatue &&
                unit.BaseGameObject != null &&
                unit.BaseGameObject.activeSelf &&
                !unit.Controller.isGrounded)
            {
                // Speed builds while airborne. With the default gravity and a 0.02 s frame, the
                // speed is -1.96 after one frame and -3.92 after two, moving the unit about -0.039
                // and then -0.078.
                gravity_volecity += gravity * Time.deltaTime;
                unit.Controller.Move(gravity_volecity * Time.deltaTime);
            }
            else
            {
                // Touching the ground, or being a tower, safe zone, statue or inactive object,
                // clears the built-up speed.
                gravity_volecity = Vector3.zero;
            }
        }
        /// <summary>
        /// Ends a specified animation when its clip has stopped or its duration limit has passed;
        /// without an Animation only the limit can end it.
        /// </summary>
        public void UpdateSpecifiedAnimation()
        {
            // 如果没有动画或者动画播放完毕，或者循环播放到了指定时长
            if ((animation && !animation.isPlaying) || (fSpecifiedAnimationTime > 0 && Time.time - fStartTime >= fSpecifiedAnimationTime))
            {
                // The callback is cleared after it runs here, so ResetStatus below does not fire
                // it again.
                if (OnPlaySpecifiedAnimationEnd != null)
                {
                    OnPlaySpecifiedAnimationEnd();
                    OnPlaySpecifiedAnimationEnd = null;
                }
                // ResetStatus returns the unit to Free and idle, which also lets the next
                // PlaySpecifiedAnimation start.
                ResetStatus();
            }
        }
    }
}
