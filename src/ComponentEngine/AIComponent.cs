/*
 * Drives one unit's AI by running a behavior tree on a real-time throttle and executing the nodes
 * it queues, each passed to BTInterface.CallFunction together with this component. Start seeds a
 * hatred list of hostile units and creates two DisChecker objects whose enter and leave callbacks
 * go to ModifyUnit. SetTarget then picks the head of that list. Condition methods read the current
 * target and the unit's own stats. Movement methods go through TravelMove. A node that returns
 * false is kept in currNode and polled by AiNode.IsDone on later ticks. Init must run before Start
 * and FixedUpdated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine {
	public sealed class AIComponent : DomeComponent ,
	DomeInterface, DomeSceneUnitAddedEvent, DomeSceneUnitRemovedEvent,
	DomeSceneUnitDiedEvent, DomeSceneUnitReliveEvent,
	DomeSceneFixedUpdateEvent, DomeUnitAddedEvent,
	DomeUnitRemovedEvent, DomeUnitDiedEvent ,
	DomeUnitReliveEvent
	{
		/// <summary>
		/// When non-empty, only units whose strName is listed can join the hatred list, as enforced
		/// by UnitAdded.
		/// </summary>
		private List<string> strFixedTarget = new List<string>();
		private BehaviorTree bt;
		/// <summary>
		/// Per-node run counts for Counter. A value of -1 marks a one-shot counter that has already
		/// fired.
		/// </summary>
		Dictionary<int, int> counterDict;
		/// <summary>
		/// Time.time of the last pass per node id, read and written by Cooldown.
		/// </summary>
		Dictionary<int, float> cdTimeDict;
		/// <summary>
		/// Real time of the last tree tick, used to throttle FixedUpdated.
		/// </summary>
		float fRunTime;
		List<Hatreder> hatreds;
		DomeUnitCore currUnitCore, currTargetUnit;
		short bCamp;
		float fAlertRange, fChaseRange;
		DomeSceneCore scene;
		bool moveToMonsterBornPos;
		bool localPlayer;
		DisChecker chaseChecker;
		DisChecker alertChecker;
		DomeUnitCore masterScript;

		float fSkillRange;// 技能范围
		SkillData selectSkill;
		List<SkillData> skillDatas;

		/// <summary>
		/// Captured by Start. FarFormBorn, Wander and BackToBorn measure from it, and the chase
		/// checker is placed on it.
		/// </summary>
		Vector3 enterBattlePos;
		bool isCurrActionCanIntupt;
		
		#region queue node
		/// <summary>
		/// Filled by bt.Run and drained in order by CheckNodeQueue.
		/// </summary>
		Queue<BTNode> nodesToDo;
		AiNode currNode;
		#endregion

		/// <summary>
		/// An alert_radius of -1 means the unit's CombatPart.fAlertRange is used. The component
		/// registers itself with DomeComponentMeta here, and Deactivated unregisters it. If no tree
		/// exists for strAiScript, bt stays null and FixedUpdated does nothing.
		/// </summary>
		public void Init(DomeUnitCore core, List<SkillData> skillData
		, float alert_radius = -1)
		{
			hatreds = new List<Hatreder>();
			strFixedTarget = new List<string>();
			nodesToDo = new Queue<BTNode> ();

			this.skillDatas = skillData;
			this.currUnitCore = core;
			currNode = new AiNode();
			bt = DomeSceneCore.behaviorTreeManager.GetBT(currUnitCore.strAiScript);
			counterDict = new Dictionary<int, int>();
			cdTimeDict = new Dictionary<int, float>();
			scene = DomeSceneCore.Instance;
			localPlayer = currUnitCore.iRealId == scene.LocalPlayerId;
			moveToMonsterBornPos = scene.eSceneType != ESceneType.EWild;
			DomeComponentMeta.RegistryObject(this);

			bCamp = currUnitCore.bCamp;
			fChaseRange = currUnitCore.CombatPart.fChaseRange;
			fAlertRange = alert_radius;
			masterScript = DomeSceneCore.Instance.GetUnitByRefid(core.iMasterRefId);
			if (alert_radius == -1f)
			{
				fAlertRange = currUnitCore.CombatPart.fAlertRange;
			}
		}

		/// <summary>
		/// Destroys both checker objects. The alert checker is detached from the unit before it is
		/// destroyed.
		/// </summary>
		public override void Deactivated ()
		{
			base.Deactivated ();
			if(chaseChecker != null)
			{
				GameObject.Destroy(chaseChecker.gameObject);
			}
			if(alertChecker != null)
			{
				alertChecker.transform.parent = null;
				GameObject.Destroy(alertChecker.gameObject);
			}
			DomeComponentMeta.UnRegistryObject(this);
		}
		public void FixedUpdated (DomeSceneCore scene)
		{
			// The tree is only touched when more than LIMIT_TIME real seconds have passed since
			// the last tick.
			if (bt != null && Time.realtimeSinceStartup - fRunTime > BehaviorTreeManager.LIMIT_TIME)
			{
				fRunTime = Time.realtimeSinceStartup;
				if (currNode.btNode != null && currTargetUnit != null)
				{
					// While a parked node is unfinished, the tick ends. Once it is done, the rest
					// of the queue is tried, and the tree is only re-run when the queue parks
					// nothing new.
					if (!currNode.IsDone(this) || CheckNodeQueue())
					{
						return;
					}
				}
		
				bt.Run(this, ref nodesToDo);
				CheckNodeQueue();
			}
		}

		/// <summary>
		/// Runs queued nodes in order. Each true result moves on to the next node. The first false
		/// result is parked in currNode.btNode and true is returned. If every node passes, currNode
		/// is cleared, idle is played and false is returned. Example: with queue [A→true, B→false,
		/// C], A runs, B is parked and C waits for later ticks. An empty queue returns false and
		/// leaves currNode untouched.
		/// </summary>
		bool CheckNodeQueue()
		{
			if(nodesToDo.Count > 0)
			{      
				var node = nodesToDo.Dequeue();
				while(node != null)
				{
					if(BTInterface.CallFunction(this, node))
					{
						if (nodesToDo.Count > 0) 
						{
							node = nodesToDo.Dequeue();
						}
						else
						{
							currNode.btNode = null;
							CombatStandBy(0);
							break;
						}
					}
					else
					{
						currNode.btNode = node;
						break;
					}
				}
				return currNode.btNode != null;
			}
			return false;
		}

		/// <summary>
		/// Lets IsDone wait on this action's expected frame instead of finishing at once.
		/// </summary>
		public void LinkCurrAction(ActionBase action)
		{
			if(currNode != null)
				currNode.linkAction = action;
		}
		//开始
		public void Start (List<string> target = null)
		{
			enterBattlePos = currUnitCore.Position.CurrPosition;
			strFixedTarget.Clear ();
			hatreds.Clear();
			if (target != null) 
			{
				foreach(string strTarget in target)
				{
					strFixedTarget.Add(strTarget);
				}
			}
			var units = scene.GetAllUnits();
			foreach (var unit in units) 
			{
				if (unit == currUnitCore)
					continue;
				if(!(unit is DomeUnitCore))
					continue;
				UnitAdded((DomeUnitCore)unit, DomeSceneCore.Instance);
			}
			//创建目标范围

			var alert_go = new GameObject ();
			alert_go.name = "AlertChecker";
			alert_go.transform.parent = currUnitCore.Transform;
			alert_go.transform.localPosition = Vector3.zero;
			alertChecker = alert_go.AddComponent<DisChecker> ();			
			alertChecker.Init (true, fAlertRange, new Vector3(0, currUnitCore.Controller.height, 0), ModifyUnit);

			//创建范围返回点
			var chase_go = new GameObject ();
			chase_go.name = string.Format("{0}_ChaseChecker", currUnitCore.strName);
			chase_go.transform.position = enterBattlePos;
			chaseChecker = chase_go.AddComponent<DisChecker> ();			
			chaseChecker.Init (false, fChaseRange,  new Vector3(0, currUnitCore.Controller.height, 0), ModifyUnit);
		}
		// 修改仇恨
		public void ModifyHatred (DomeUnitCore unit, int hatre)
		{
			if(unit == null)
			{
				return ;
			}
			if(hatre < 0 )
			{
				return ;
			}
			bool found = false;
			foreach(Hatreder r in hatreds)
			{
				if(r.castUnit == unit)
				{
					r.iHaterd += hatre;
					found = true;
					break;
				}
			}
			if(!found)
				hatreds.Add(new Hatreder(unit, hatre));
		}

		public bool ResetHarted()
		{
			hatreds.Clear();
			return true;
		}

		// 设置目标
		public bool SetTarget (byte camp = 1, short utype = 0)
		{
			currTargetUnit = null;
			switch(camp)
			{
				case 1:
					hatreds.Sort();
					if(hatreds.Count > 0)
					{
						currTargetUnit = hatreds[0].castUnit;
					}
				break;
				case 2:
					break;
				case 3:
					currTargetUnit = currUnitCore;
				break;
			}
			if (currTargetUnit == null || currTargetUnit.IsDead) {
				return false;
			}

			return true;
		}
		
		public bool FarFormBorn()
		{
			float sqrDis = Vector3.SqrMagnitude(currUnitCore.Position.CurrPosition - enterBattlePos);
			// 25 is 5 units squared, measured in 3D.
			return sqrDis > 25f;
		}
		
		/// <summary>
		/// Both bounds are strict. With max 1000 and ratios 0.2 and 0.5, only 201 to 499 HP pass,
		/// and with max_ratio 1 a unit at full HP fails.
		/// </summary>
		public bool CheckSelfHp(double min_ratio, double max_ratio)
		{
			int curr_hp = currUnitCore.CombatPart.iCurrHp;
			int max_hp = currUnitCore.CombatPart.iMaxHp;
			if(curr_hp < max_hp * max_ratio && curr_hp > max_hp * min_ratio)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the same strict ratio window as CheckSelfHp, applied to the target, and fails when
		/// there is no target.
		/// </summary>
		public bool CheckTargetHp(double min_ratio, double max_ratio)
		{
			if(currTargetUnit == null)
			{
				return false;
			}
			int curr_hp = currTargetUnit.CombatPart.iCurrHp;
			int max_hp = currTargetUnit.CombatPart.iMaxHp;
			if(curr_hp < max_hp * max_ratio && curr_hp > max_hp * min_ratio)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies the strict ratio window to energy instead of HP.
		/// </summary>
		public bool CheckSelfEnergy(double min_ratio, double max_ratio)
		{
			int curr_energy = currUnitCore.CombatPart.iCurrEnergy;
			int max_energy = currUnitCore.CombatPart.iMaxEnergy;
			if(curr_energy < max_energy * max_ratio && curr_energy > max_energy * min_ratio)
			{
				return true;
			}
			return false;
		}

		public bool CheckTargetEnergy(double min_ratio, double max_ratio)
		{
			if(currTargetUnit == null)
			{
				return false;
			}
			int curr_energy = currTargetUnit.CombatPart.iCurrEnergy;
			int max_energy = currTargetUnit.CombatPart.iMaxEnergy;
			if(curr_energy < max_energy * max_ratio && curr_energy > max_energy * min_ratio)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Unlike the ratio checks, both armor bounds here are inclusive.
		/// </summary>
		public bool CheckTargetArmor(double min, double max)
		{
			if(currTargetUnit == null)
			{
				return false;
			}
			return currTargetUnit.CombatPart.iCurrArmor >= min && currTargetUnit.CombatPart.iCurrArmor <= max;
		}
		// 检测目标距离范围
		public bool CheckDistance (double min_dist, double max_dist)
		{
			if(currTargetUnit != null)
			{
				var dis = currUnitCore.Position.CurrPosition - currTargetUnit.Position.CurrPosition;
				dis.y = 0;
				if(dis.sqrMagnitude >= min_dist * min_dist && dis.sqrMagnitude <= max_dist * max_dist)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Having no target counts as a pass.
		/// </summary>
		public bool CheckTargetPlayerClass(int pro = -1)
		{
			if(currTargetUnit != null)
			{
				if(currTargetUnit.bProfession == pro)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		public bool CheckTargetMonsterType(int pro = -1)
		{
			if(currTargetUnit != null)
			{
				if(currTargetUnit.iSmallType == pro)
				{
					return true;
				}
				return false;
			}
			return true;
		}
		// buff
		public bool CheckStatus(int buff = -1)
		{
			if((currUnitCore.GetAffairState(DomeSceneCore.Instance.iCurrSelfFrameNumber) & (uint)buff) != 0)
			{
				return true;
			}
			return false;
		}
		// 附近敌人数量
		public bool CheckEnemyNear(float radius, int count)
		{
			int enemy_count = 0;
			var units = scene.GetAllUnits();
			foreach (var unit in units) 
			{
				if (unit == currUnitCore)
					continue;
				if(!(unit is DomeUnitCore))
					continue;
				var dis = ((DomeUnitCore)unit).Position.CurrPosition - currUnitCore.Position.CurrPosition;
				dis.y = 0;
				if(((DomeUnitCore)unit).bCamp != bCamp && dis.sqrMagnitude <= radius * radius)
					enemy_count++;
			}
			if(enemy_count >= count)
			{
				return true;
			}
			
			return false;
		}
		// 检测范围是否包含目标
		public bool WithinAttackRadius (float radius = -1)
		{
			if (radius <= 0)
				radius = fSkillRange; //技能的 范围
			radius += currUnitCore.Controller.radius;
			if (radius <= 0 || currTargetUnit == null)
			{
				return true;
			}
			var dis = currUnitCore.Position.CurrPosition - currTargetUnit.Position.CurrPosition;
			dis.y = 0;

			if (dis.sqrMagnitude <= (radius) * (radius))
			{
				return true;
			}
			return false;
		}
		// 设置血量
		public bool SetHp (float ratio = 0.1f)
		{
				// Truncates the result. Example: ratio 0.1 with max 1234 sets HP to 123.
				currUnitCore.CombatPart.SetAttribute(EnumAttrType.iCurrHp, (int)(currUnitCore.CombatPart.iMaxHp * ratio));
			return true;
		}
		// 追踪
		public bool Pursue (double radius = -1, float speed = -1, float scale = 1, int action_flag = 1)
		{
			if (radius == -1)
				radius = fSkillRange;
			radius += currUnitCore.Controller.radius;
			if (currTargetUnit != null)
			{
				if (currTargetUnit.Position == null) {
					return true;
				}
				// 攻击距离到达
				var dis = currTargetUnit.Position.CurrPosition - currUnitCore.Position.CurrPosition;
				dis.y = 0;
				if (dis.sqrMagnitude <= radius * radius)
				{
					return true;
				}
				// 否则 追踪
				dis = currTargetUnit.AroundPos.GetPos(currUnitCore, (float)radius);
				TravelMove(dis, speed, scale, (byte)action_flag);

				currNode.loop = true;
			}
			return false;
		}
		// 跟随
		public bool Follow (byte type, double radius = 5, float speed = -1, float scale = 1, int action_flag = 1)
		{
			if (masterScript != null) {
				if (masterScript.Position == null) {
					return true;
				}
				radius += currUnitCore.Controller.radius;
				Vector3 dis = currUnitCore.Position.CurrPosition - masterScript.Position.CurrPosition;
				if (dis.sqrMagnitude < radius * radius) {
					return true;
				}
				dis = masterScript.Position.CurrPosition + dis.normalized * (float)radius;
				TravelMove (dis, speed, scale, (byte)action_flag);
				
				currNode.loop = true;
			} 
			return false;
		}
		// 保护  目前没有用上
		public bool FollowOrder (double radius = 10)
		{
			return true;
		}
		// 闲逛
		public bool Wander (int type = 0, double radius = 10, int time = 5, float speed = -1, float scale = 1, int action_flag = 1)
		{
			Vector3 pos = enterBattlePos;
			if(currTargetUnit)
			{
				pos = currTargetUnit.Position.CurrPosition;
			}
			Quaternion quat = Quaternion.Euler (0, UnityEngine.Random.value * 360, 0);
			pos += quat * Vector3.forward * (UnityEngine.Random.value * (float)radius);
			TravelMove (pos, speed, scale, (byte)action_flag);

			currNode.loop = false;

			return false;
		}

		// 聊天
		public bool Chat(string chat, float keep_time = 3)
		{
			if(chat != null && chat != string.Empty)
			{
				currUnitCore.Draw.UpdateMonsterChat(chat, keep_time);
			}
			return true;
		}
		// 逃跑
		public bool Flee (float radius = -1, float speed = -1, float scale = 1, int action_flag = 1)
		{
			if (currTargetUnit != null)
			{
				// 攻击距离到达
				var dis = currUnitCore.Position.CurrPosition - currTargetUnit.Position.CurrPosition;
				if (dis.sqrMagnitude < radius * radius)
				{
					return true;
				}
				dis = currTargetUnit.Position.CurrPosition - dis.normalized * radius;
				TravelMove(dis, speed, scale, (byte)action_flag);
			}
			return false;
		}
		// 选择技能
		public bool SelectSkill (int skill)
		{
			if(skillDatas.Count > 0)
			{
				selectSkill = null;
				foreach(SkillData data in skillDatas)
				{
					if(data.iBaseSkillId == skill)
					{
						selectSkill = data;
					}
				}
				if (selectSkill == null)
				{
					if(skill > 0 && skill <= skillDatas.Count)
						selectSkill = skillDatas[skill-1];
					else
					{
						int index = UnityEngine.Random.Range(0, skillDatas.Count);
						selectSkill = skillDatas[index];
					}
				}
				
				if(selectSkill != null)
				{
					if(localPlayer)
					{
						if(currUnitCore.CombatPart.iCurrEnergy < selectSkill.iCostEnergy || 
						   Time.time - selectSkill.lastColdTime < selectSkill.fCurrColdTime)
						{
							if(selectSkill == skillDatas[0])
							{
								return false;
							}
							selectSkill = skillDatas[0];
						}
					}
					fSkillRange = selectSkill.fAttackRange;
				}
			}
			if (selectSkill == null) {
				return false;
			}

			return true;
		}
		// 施放技能
		public bool Cast ()
		{
			if (currUnitCore.iRealId == DomeSceneCore.Instance.LocalPlayerId) {

				DomeSceneCore.Instance.ReceiveAttackInput (selectSkill.iBaseSkillId, selectSkill.iPos);
			} else {
				FrameAttackSync faSync = new FrameAttackSync (currUnitCore.iRealId, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber);
				faSync.iSkillId = selectSkill.iBaseSkillId;
				faSync.iAttackNumber = currUnitCore.AttackNumber;
				faSync.iActionBaseId = -1;
				faSync.hadTargetPos = false;
				faSync.goalPos = Vector3.zero;
				if (currUnitCore.DoAction (faSync, DomeSceneCore.Instance)) {
					currUnitCore.AttackNumber++;
				}
			}

			currNode.loop = false;
			return false;
		}
		// 求助 暂时没用
		public bool Forhelp (int number = 10)
		{
			return true;
		}
		// 护主 暂时没用上
		public bool ForProtest (int count = 1, float speed = -1, float scale = 1, int action_flag = 1)
		{
			return true;
		}
		//召唤生物  
		public bool Summon(int summonId, int flag = 0)
		{
			return true;
		}

		public bool DeadSummon(float ratio, int summonId)
		{
			return true;
		}

		// 闪避
		public bool Dodge (float radius, float speed = -1, float scale = 1, int action_flag = 1)
		{
			if (currTargetUnit != null)
			{
				if (currTargetUnit.Position == null) {
					return true;
				}
				// 攻击距离到达
				radius += currUnitCore.Controller.radius;
				var dis = currUnitCore.Position.CurrPosition - currTargetUnit.Position.CurrPosition;
				if (dis.sqrMagnitude > radius * radius) {
					return true;
				}
				dis = currTargetUnit.Position.CurrPosition + dis.normalized * radius;
				dis = CheckPos(currUnitCore.Position.CurrPosition, dis);
				TravelMove(dis, speed, scale, (byte)action_flag);
			}
			return false;
		}
		// 消失
		public bool Dispper(int dtype = 0, int award = 0)
		{
			FrameDeathSync death = new FrameDeathSync(currUnitCore.iRealId, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber);
			death.iBigType = 5; //自动消失标识
			currUnitCore.DoAction(death, DomeSceneCore.Instance);
			return true;
		}
		// 回归
		public bool BackToBorn()
		{
			var curr_pos = currUnitCore.Position.CurrPosition;
			var target_pos = enterBattlePos;
			if(localPlayer && moveToMonsterBornPos && moveToMonsterBornPos)
			{
				scene.GetNearestEventPos(curr_pos, ref target_pos);
			}
			if(Vector3.SqrMagnitude(target_pos - curr_pos) <= 0.1f)
			{
				return true;
			}
			TravelMove(target_pos, 0, 1, 1);
			return true;
		}


		// 重置cd
		public bool ResetCd()
		{
			cdTimeDict.Clear();
			return true;
		}
		// 冷却
		public bool Cooldown (BTNode node)
		{
			if (node == null)
			{
				return false;
			}
			if (cdTimeDict.ContainsKey (node.id))
			{
				if ((Time.time - cdTimeDict [node.id]) > node.cdTime)
				{
					cdTimeDict [node.id] = Time.time;
					return true;
				}
				return false;
			} 
			cdTimeDict.Add (node.id, Time.time);
			return true;
		}

		// 计数器
		public bool Counter(int nodeId, int time)
		{
			if(counterDict.ContainsKey(nodeId))
			{
				var n = counterDict[nodeId];
				if(n == -1)
				{
					return false;
				}
				if(n > time)
				{
					return false;
				}
				n = n + 1;
				counterDict[nodeId] = n;
			}
			else
			{
				if(time == 1)
				{
					counterDict.Add(nodeId, -1);
				}
				else
				{
					counterDict.Add(nodeId, 1);
				}
			}
			return true;
		}

		public bool CombatStandBy ( float time = 0)
		{
			currUnitCore.Action.PlayIdle (false, 1.0f);
			return true;
		}
		// 测试用的
		public bool TrueNode()
		{
			return true;
		}

		//移动攻击距离，追踪，逃跑，闪躲
		protected void TravelMove(Vector3 goal_pos
                , float speed , float scale, byte action_flag)
		{
			if (localPlayer)
			{
                DomeSceneCore.Instance.ReceiveMoveInput(currUnitCore.Position.CurrPosition, goal_pos, EMoveType.EWaypoint);
                return;
			}
			FrameTravelSync fts = new FrameTravelSync (currUnitCore.iRealId, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber);
			fts.goalPos = goal_pos;
			fts.fSpeed = speed;
			fts.fAnimationSpeed = scale;
			fts.actionFlag = action_flag;
			fts.isAiControl = true;
        
			currUnitCore.DoAction (fts, DomeSceneCore.Instance);
		}

		public void UnitDied (DomeUnitCore unit, DomeSceneCore unitManager)
		{
			if (unit == null) {
				return;
			}
			RemoveUnit (unit);
		}

		/// <summary>
		/// Callback for both DisChecker objects. An entering unit skips the alert-range test and
		/// goes straight to the one-argument UnitAdded, while a leaving unit is removed.
		/// </summary>
		public void ModifyUnit (bool enter, DomeUnitCore unit)
		{
			if(unit == null || unit.Position == null)
			{
				return ;
			}
			if (enter) {
				UnitAdded (unit);
			} else {
				UnitRemoved(unit, DomeSceneCore.Instance);
			}
		}

		public void UnitRemoved (DomeUnitCore unit, DomeSceneCore unitManager)
		{
			if (unit == null) {
				return;
			}
			RemoveUnit (unit);
		}

		/// <summary>
		/// The break right after Remove is required, because continuing a foreach over a modified
		/// List throws. Losing the current target also clears the parked node, so the next tick
		/// re-runs the tree.
		/// </summary>
		void RemoveUnit (DomeUnitCore unit)
		{
			foreach (Hatreder h in hatreds) 
			{
				if (h.castUnit == unit) 
				{
					hatreds.Remove (h);
					break;
				}
			}
			if (unit == currTargetUnit) 
			{
				currTargetUnit = null;
				currNode.btNode = null;
			}
		}
		
		/// <summary>
		/// Admits only units within alert range on the horizontal plane.
		/// </summary>
		public void UnitAdded (DomeUnitCore unit, DomeSceneCore unitManager)
		{
			if(unit== null || unit.Position == null)
			{
				return ;
			}
			var dis = unit.Position.CurrPosition - currUnitCore.Position.CurrPosition;
			dis.y = 0;
			if (dis.sqrMagnitude > fAlertRange * fAlertRange)
			{
				return ;
			}
			UnitAdded (unit);
		}

		/// <summary>
		/// Accepts only other camps, skips units already listed, applies the fixed-name filter and
		/// starts each new entry at hatred 0.
		/// </summary>
		public void UnitAdded (DomeUnitCore unit)
		{
			if (unit.bCamp != bCamp)
			{
				foreach(Hatreder h in hatreds)
				{
					if(h.castUnit == unit)
					{
						return;
					}
				}
				if (strFixedTarget.Count > 0 && !strFixedTarget.Contains (unit.strName))
				{
					return;
				}
				hatreds.Add(new Hatreder(unit, 0));
			}
		}

		public void UnitRelive (DomeUnitCore unit, DomeSceneCore unitManager)
		{
			UnitAdded (unit, DomeSceneCore.Instance);
		}

		/// <summary>
		/// Casts in both directions while ignoring the dynamic layers. The reverse cast from end
		/// catches a collider the forward cast misses, such as one that start lies inside, and in
		/// that case the surface point nearest end is used.
		/// </summary>
		public Vector3 CheckPos(Vector3 start, Vector3 end)
		{
			RaycastHit hit;
			if (Physics.Linecast (start, end, out hit, ~Layers.LAYER_MASK_DYNAMIC)) 
			{
				end = hit.point;
			}
			else if(Physics.Linecast(end, start, out hit, ~Layers.LAYER_MASK_DYNAMIC))
			{
				end = hit.point;
			}
			return end;
		}
		
	}
	
	/// <summary>
	/// Sorting puts higher hatred first. Ties are broken by smaller SqrDisWithLocalPlayer when both
	/// units have a Position, and otherwise fall back to the hatred order. Example: hatred 10 sorts
	/// before 5.
	/// </summary>
	public sealed class Hatreder : System.IComparable
	{
		public DomeUnitCore castUnit;
		public int iHaterd;
		public Hatreder(DomeUnitCore core, int haterd)
		{
			this.castUnit = core;
			this.iHaterd = haterd;
		}

		public int CompareTo(object obj)
		{
			if(obj is Hatreder)
			{
				Hatreder other = (Hatreder)obj;
				if(this.iHaterd == other.iHaterd)
				{
					if(castUnit != null && castUnit.Position != null
					   && other.castUnit != null && other.castUnit.Position != null)
					{
						return castUnit.SqrDisWithLocalPlayer.CompareTo(other.castUnit.SqrDisWithLocalPlayer);
					}
				}
				return other.iHaterd.CompareTo(this.iHaterd);
			}
			return 0;
		}
	}

	public sealed class AiNode
	{
		public ActionBase linkAction;
		public bool loop;
		public AiNode()
		{
		}
		/// <summary>
		/// No node means done. Loop nodes are re-invoked and count as done only when they return
		/// true. Any other node waits until its linked action's expected frame is reached.
		/// </summary>
		public bool IsDone(AIComponent ai)
		{
			if (btNode == null)
				return true;
			if (loop)
				return BTInterface.CallFunction (ai, btNode);
			if (linkAction != null && linkAction.iExpectedFrameno > DomeSceneCore.Instance.iCurrSelfFrameNumber)
				return false;
			return true;
		}
		public BTNode btNode;
	}
}
