/*
 * Turns one behaviour-tree node into a single call on an AIComponent and returns that call's
 * result as the node's success. BehaviorTree calls CallFunction for condition nodes while walking
 * the tree, and for action id 51 as it queues it. The node's behaviorID picks the method. The
 * node's parmV doubles, filled by BehaviorTreeManager from the XML compile_script, are cast to the
 * argument types each call needs. Missing trailing arguments are mostly padded with fixed
 * defaults. An unknown id, or too few arguments where no default exists, leaves the result false.
 */
using UnityEngine;

namespace ComponentEngine
{
    public class BTInterface
    {
    	public BTInterface ()
    	{
    	}
    	
		/// <summary>
		/// Each branch writes b at most once. The casts truncate, so a parmV entry of 2.9 passed as
		/// (int) or (byte) becomes 2.
		/// </summary>
		public static bool CallFunction(AIComponent obj, BTNode node)
		{
    		bool b = false;
    		switch (node.behaviorID) 
    		{
				case 1: // (id,target=1,'enemy')
                    
                        // One value sets the first argument and passes 0 for the second. A null or
                        // empty parmV leaves b false.
                        if (node.parmV != null)
                        {
                            if (node.parmV.Length > 1)
                            {
                                b = obj.SetTarget((byte)node.parmV[0], (short)node.parmV[1]);
                            }
                            else if (node.parmV.Length > 0)
                            {
                                b = obj.SetTarget((byte)node.parmV[0], 0);
                            }
                        }
					break;
				case 2: // (id) 
					b = obj.FarFormBorn();
					break;
				case 3: // (id,radius)
					// A null or empty parmV passes -1 in place of a radius.
					if(node.parmV != null && node.parmV.Length > 0)
					{
                        b = obj.WithinAttackRadius((float)node.parmV[0]);
					}
                    else b = obj.WithinAttackRadius(-1f);
					break;
				case 4: // (id,<,self_hp=50)
					// The first value is passed through as a double, unconverted. As in cases 5 to
					// 8, fewer than two values returns false without calling obj.
					if(node.parmV != null && node.parmV.Length > 1)
					{
                        b = obj.CheckSelfHp(node.parmV[0], node.parmV[1]);
					}
					break;
				case 5: // (id,<,target_hp=50)
					if(node.parmV != null && node.parmV.Length > 1)
					{
                        b = obj.CheckTargetHp(node.parmV[0],node.parmV[1]);
					}
					break;
				case 6: // (id,<,self_hp=50)
					if(node.parmV != null && node.parmV.Length > 1)
					{
                        b = obj.CheckSelfEnergy(node.parmV[0], node.parmV[1]);
					}
					break;
				case 7: // (id,<,target_hp=50)
					if(node.parmV != null && node.parmV.Length > 1)
					{
                        b = obj.CheckTargetEnergy(node.parmV[0], node.parmV[1]);
					}
					break;
				case 8: // (id, <,distance=5)
					if(node.parmV != null && node.parmV.Length > 1)
					{
						b = obj.CheckDistance(node.parmV[0], (int)node.parmV[1]);
					}
					break;
				case 9: // (id, type=-1,'1|2|4|8')
					// Unlike the other checks, having no parameter counts as a match, so b is true
					// without consulting obj.
					if(node.parmV != null && node.parmV.Length > 0)
					{
						b = obj.CheckTargetPlayerClass((int)node.parmV[0]);
					}
                    else b = true;
					break;
				case 10: // (id, type=-1,'1|2|4|8|16|32)
					// Same rule as case 9: with no parameter the check succeeds without calling
					// obj.
					if(node.parmV != null && node.parmV.Length > 0)
					{
						b = obj.CheckTargetMonsterType((int)node.parmV[0]);
					}
                    else b = true;
					break;
				case 11: // (id,radius,count)
					if(node.parmV != null && node.parmV.Length > 1)
					{
						b = obj.CheckEnemyNear((float)node.parmV[0],(int)node.parmV[1]);
					}	
					break;
				case 12: // (id,status)
					if(node.parmV != null && node.parmV.Length > 0)
					{
                        b = obj.CheckStatus((int)node.parmV[0]);
					}
					break;
				case 13: // (id, <,target_armor=50)
					if(node.parmV != null && node.parmV.Length > 1)
					{
						b = obj.CheckTargetArmor(node.parmV[0], (int)node.parmV[1]);
					}
					break;
				case 51: // (id) 进行技能选择
					// BehaviorTree.ProcessChild also runs this case at the moment it queues an
					// action node with id 51.
					if (node.parmV != null && node.parmV.Length > 0) {
                        b = obj.SelectSkill((int)node.parmV[0]);
					}
				break;
				case 52: // (id)  释放技能动作
					b = obj.Cast ();
					break;
				case 53: // (id,min_range=1,max_range=2,speed=5.5f,force=1)  追踪
					// Each shorter list fills the missing tail with -1, 1 and 1, so {3, 6} calls
					// Pursue(3, 6, 1f, 1). A null parmV leaves b false, while an empty array
					// reaches the last branch.
					if (node.parmV != null) {
						if (node.parmV.Length > 3) {
							b = obj.Pursue ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (int)node.parmV [3]);
						} else if (node.parmV.Length > 2) {
							b = obj.Pursue ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], 1);
						} else if (node.parmV.Length > 1) {
							b = obj.Pursue ((float)node.parmV [0], (float)node.parmV [1], 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.Pursue ((float)node.parmV [0], -1f, 1f, 1);
						} else {
							b = obj.Pursue (-1d, -1f, 1f, 1);
						}
					}
					break;	
				case 54: // (id,targetId=-1,min_range=1,max_range=2,speed=5.5f,force=1)  跟随
					// {2, 4} calls Follow(2, 4, -1f, 1f, 1), and a single value uses 5 for the
					// second argument. A null or empty parmV leaves b false.
					if (node.parmV != null) {
						if (node.parmV.Length > 4) {
							b = obj.Follow ((byte)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (float)node.parmV [3], (int)node.parmV [4]);
						} else if (node.parmV.Length > 3) {
							b = obj.Follow ((byte)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (float)node.parmV [3], 1);
						} else if (node.parmV.Length > 2) {
							b = obj.Follow ((byte)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], 1f, 1);
						} else if (node.parmV.Length > 1) {
							b = obj.Follow ((byte)node.parmV [0], (float)node.parmV [1], -1f, 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.Follow ((byte)node.parmV [0], 5d, -1f, 1f, 1);
						} 
					}
					break;	
				case 55: // (id,range=10)  回到跟随位置
					// A missing range falls back to 10.
					if (node.parmV == null || node.parmV.Length < 1) {
						b = obj.FollowOrder (10d);
					} else {
						b = obj.FollowOrder ((float)node.parmV [0]);
					}
					break;	
				case 56: // (id,range=10,fleetMember=1,speed=2.5f,soundDelay=3.0f,force=1)  巡逻
					// Defaults fill from the right: the second argument is 10, the third 5, then
					// -1, 1 and 1. For example, {1, 8} calls Wander(1, 8, 5, -1f, 1f, 1). A null
					// or empty parmV leaves b false.
					if (node.parmV != null) {
						if (node.parmV.Length > 5) {
							b = obj.Wander ((byte)node.parmV [0], node.parmV [1], (int)node.parmV [2], (float)node.parmV [3], (float)node.parmV [4], (int)node.parmV [5]);
						} else if (node.parmV.Length > 4) {
							b = obj.Wander ((byte)node.parmV [0], node.parmV [1], (int)node.parmV [2], (float)node.parmV [3], (float)node.parmV [4], 1);
						} else if (node.parmV.Length > 3) {
							b = obj.Wander ((byte)node.parmV [0], node.parmV [1], (int)node.parmV [2], (float)node.parmV [3], 1f, 1);
						} else if (node.parmV.Length > 2) {
							b = obj.Wander ((byte)node.parmV [0], node.parmV [1], (int)node.parmV [2], -1f, 1f, 1);
						} else if (node.parmV.Length > 1) {
							b = obj.Wander ((byte)node.parmV [0], node.parmV [1], 5, -1f, 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.Wander ((byte)node.parmV [0], 10d, 5, -1f, 1f, 1);
						}
					}
					break;	
				case 57: // (id)  聊天
					// The text comes from parmStr, which holds the quoted script arguments, and
					// the optional number comes from parmV with 3 as the default. Without any
					// string, nothing is called.
					if (node.parmStr != null && node.parmStr.Length > 0) {
						if (node.parmV != null && node.parmV.Length > 0) {
							b = obj.Chat (node.parmStr[0], (float)node.parmV [0]);
						} else {
							b = obj.Chat (node.parmStr[0], 3f);
						}
					}
					break;	
				case 58: // (id,noTargetTime=0.0f,speed=2.5f,soundDelay=3.0f,force=1)  逃跑
					// A null parmV calls Flee(-1, -1, 1f, 1), but an empty non-null array matches
					// no branch and leaves b false.
					if (node.parmV != null) {
						if (node.parmV.Length > 3) {
							b = obj.Flee ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (int)node.parmV [3]);
						} else if (node.parmV.Length > 2) {
							b = obj.Flee ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], 1);
						} else if (node.parmV.Length > 1) {
							b = obj.Flee ((float)node.parmV [0], (float)node.parmV [1], 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.Flee ((float)node.parmV [0], -1, 1f, 1);
						}
					} else {
						b = obj.Flee (-1, -1, 1f, 1);
					}
					break;	
				case 59: // (id,range=10)  求助自己附近的怪物
					if (node.parmV != null && node.parmV.Length > 0) {
						b = obj.Forhelp ((int)node.parmV [0]);
					} else {
						b = obj.Forhelp (10);
					}
					break;
				case 60: // (id,toggle=1,soundDelay-1.0f,speed=2.5f,force=1)  求助附近角色（不同于求助client上的函数为ForHelp）
					// Same padding as case 58, except that a null parmV passes 1 as the first
					// argument.
					if (node.parmV != null) {
						if (node.parmV.Length > 3) {
							b = obj.ForProtest ((int)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (int)node.parmV [3]);
						} else if (node.parmV.Length > 2) {
							b = obj.ForProtest ((int)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], 1);
						} else if (node.parmV.Length > 1) {
							b = obj.ForProtest ((int)node.parmV [0], (float)node.parmV [1], 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.ForProtest ((int)node.parmV [0], -1, 1f, 1);
						}
					} else {
						b = obj.ForProtest (1, -1, 1f, 1);
					}
					break;	
				case 61: // (id,num=1,range=1)  召唤怪物
					// A single value passes 0 as the second argument.
					if (node.parmV != null) {
						if (node.parmV.Length > 1) {
							b = obj.Summon ((int)node.parmV [0], (int)node.parmV [1]);
						} else if (node.parmV.Length > 0) {
							b = obj.Summon ((int)node.parmV [0], 0);
						}
					}
					break;	
				case 62: // (id,range=1,num=1)  死亡掉落怪物
					if (node.parmV != null && node.parmV.Length > 1)
					{
                        b = obj.DeadSummon((float)node.parmV[0], (int)node.parmV[1]);
					}	
					break;
				case 63: // (id,radius=10,speed=2.5f,soundDelay=3.0f,force=1)  躲避
					// Padding follows case 58, but here a null parmV leaves b false.
					if (node.parmV != null) {
						if (node.parmV.Length > 3) {
							b = obj.Dodge ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], (int)node.parmV [3]);
						} else if (node.parmV.Length > 2) {
							b = obj.Dodge ((float)node.parmV [0], (float)node.parmV [1], (float)node.parmV [2], 1);
						} else if (node.parmV.Length > 1) {
							b = obj.Dodge ((float)node.parmV [0], (float)node.parmV [1], 1f, 1);
						} else if (node.parmV.Length > 0) {
							b = obj.Dodge ((float)node.parmV [0], -1, 1f, 1);
						}
					}
					break;	
				case 64: // (id, time, type)  隐身
					// Missing values become 0. Only an empty non-null array leaves b false.
					if (node.parmV != null) 
					{
						if (node.parmV.Length > 1) 
						{
							b = obj.Dispper((int)node.parmV [0], (int)node.parmV [1]);
						}
						else if (node.parmV.Length > 0) 
						{
							b = obj.Dispper((int)node.parmV [0], 0);
						}
					}
					else 
					{
					    b = obj.Dispper(0, 0);
					}
					break;	
				case 65: // (id, stand_by_time, chat_id)  战斗待机
					// Only the first value is read. With no value, 0 is passed.
					if (node.parmV != null && node.parmV.Length > 0) 
					{
						b = obj.CombatStandBy((float)node.parmV[0]);
					}
					else 
					{
					    b = obj.CombatStandBy(0);
					}
					break;
				case 66: // 永真节点
					b = obj.TrueNode();

					break;
				case 67: // 回到出生点并且恢复
					b = obj.BackToBorn();
					break;
				case 68: // 重置技能cd
					b = obj.ResetCd();
					break;
				case 69:
					// Without a value, SetHp gets 0.1.
					if (node.parmV != null && node.parmV.Length > 0)
					{
						b = obj.SetHp((float)node.parmV [0]);
					}
					else b = obj.SetHp(0.1f);
					break;
				case 70:
					// Fires the scene's guideTrigger callback with the first value when one is
					// registered. The node reports success either way, even when nothing fires.
					if (DomeSceneCore.Instance.guideTrigger != null && node.parmV != null && node.parmV.Length > 0)
					{
						DomeSceneCore.Instance.guideTrigger((int)node.parmV [0]);
					}
					b = true;
					break;
    		}
    		// Ids with no case here return false. This includes 0, which nodes keep when their
    		// script was not found in the interface table.
    		return b;
		}
    }
}
