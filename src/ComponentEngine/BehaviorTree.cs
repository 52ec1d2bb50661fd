/*
 * Walks a tree of BTNode objects once per Run and decides which action nodes are chosen on this
 * pass. Composite nodes pick, order or combine their children. Condition nodes call BTInterface at
 * once and return its result, while action nodes are only appended to the caller's queue and count
 * as success. Run clears that queue first, so afterwards it holds just this pass's actions in
 * visiting order. Trees are built by BehaviorTreeManager, which also calls Free.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ComponentEngine
{
    public class BehaviorTree
    {
        BTNode root;

        public BehaviorTree()
        {
        }

        /// <summary>
        /// Forcing the Root type makes ProcessChild enter the tree through its first child only.
        /// </summary>
        public void SetRoot(BTNode node)
        {
            root = node;
            root.type = EBehaviorNodeType.Root;
        }

        /// <summary>
        /// A tree with no root returns early and leaves the queue untouched rather than cleared.
        /// </summary>
        public void Run(AIComponent obj, ref Queue<BTNode> toDoNodes)
        {
            if (root == null)
            {
                return;
            }
            toDoNodes.Clear();
            ProcessChild(obj, root, ref toDoNodes);
        }

        /// <summary>
        /// Logs and runs a single node outside a tree walk, discarding the boolean result.
        /// </summary>
        public void CallFunction(AIComponent obj, BTNode node)
        {
            Debuger.Log("CallFunction " + node.behaviorName);
            BTInterface.CallFunction(obj, node);
        }

        /// <summary>
        /// Applies a composite node's rule to its children list. Select-type nodes stop at the
        /// first success and Sequence-type nodes at the first failure. An empty list gives false
        /// for both.
        /// </summary>
        private bool ProcessChild(AIComponent obj, BTNode node, List<BTNode> nodes, ref Queue<BTNode> toDoNodes)
        {
            bool bResult = false;
            if (node.type == EBehaviorNodeType.Root)
            {
                return ProcessChild(obj, nodes[0], ref toDoNodes);
            }
            else if (node.type == EBehaviorNodeType.Select)
            {
                foreach (BTNode myNode in nodes)
                {
                    bResult = ProcessChild(obj, myNode, ref toDoNodes);
                    if (bResult)
                    {
                        break;
                    }
                }
                return bResult;
            }
            else if (node.type == EBehaviorNodeType.SelectRandom)
            {
                // The shuffle reorders node.nodes in place, so the new order carries over into
                // later passes.
                ShuffleNodes(nodes);
                foreach (BTNode myNode in nodes)
                {
                    bResult = ProcessChild(obj, myNode, ref toDoNodes);
                    if (bResult)
                    {
                        break;
                    }
                }
                return bResult;
            }
            else if (node.type == EBehaviorNodeType.SelectWeight)
            {
                // node.weight is the sum of the child weights, set by ReadXmlNode. Example:
                // weights 3 and 7 give a sum of 10. The first draw is Range(1,11), which yields
                // 1..10; a result of 3 or less picks child one. Otherwise value drops to 7 and the
                // second draw (1..7) always picks child two. If no child is picked, the node falls
                // through to false.
                int value = node.weight;

                for (int i = 0; i < nodes.Count; i++)
                {
                    int roll = UnityEngine.Random.Range(1, value + 1);
                    if (roll <= nodes[i].weight)
                    {
                        return ProcessChild(obj, nodes[i], ref toDoNodes);
                    }
                    else
                    {
                        value -= nodes[i].weight;
                    }
                }
            }
            else if (node.type == EBehaviorNodeType.Sequence)
            {
                foreach (BTNode myNode in nodes)
                {
                    bResult = ProcessChild(obj, myNode, ref toDoNodes);
                    if (!bResult)
                    {
                        break;
                    }
                }
                return bResult;
            }
            else if (node.type == EBehaviorNodeType.SequenceRandom)
            {
                ShuffleNodes(nodes);
                foreach (BTNode myNode in nodes)
                {
                    bResult = ProcessChild(obj, myNode, ref toDoNodes);
                    if (!bResult)
                    {
                        break;
                    }
                }
                return bResult;
            }
            else if (node.type == EBehaviorNodeType.Parallel)
            {
                // Every child is visited even after a success, so all their actions are queued.
                // The result is true if any child succeeded.
                foreach (BTNode myNode in nodes)
                {
                    if (ProcessChild(obj, myNode, ref toDoNodes))
                    {
                        bResult = true;
                    }
                }
                return bResult;
            }
            else if (node.type == EBehaviorNodeType.ParallelAllTrue)
            {
                // Results are stored first so that every child runs before the verdict. With no
                // children the node returns true.
                bool[] bRet = new bool[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    bRet[i] = ProcessChild(obj, nodes[i], ref toDoNodes);
                }

                for (int i = 0; i < bRet.Length; i++)
                {
                    if (!bRet[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (node.type == EBehaviorNodeType.ParallelWeight)
            {
                bool[] bRet = new bool[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    bRet[i] = ProcessChild(obj, nodes[i], ref toDoNodes);
                }
                int count = 0;
                for (int i = 0; i < bRet.Length; i++)
                {
                    if (bRet[i])
                    {
                        count++;
                    }
                }
                // For this type, node.weight is the threshold taken from the XML weight attribute.
                // With three children of which two succeed, a weight of 2 returns true and a
                // weight of 3 returns false.
                if (count >= node.weight)
                {
                    return true;
                }
                return false;
            }
            else if (node.type == EBehaviorNodeType.Decorate)
            {
                // BehaviorTreeManager.ReadXmlNode set node.id and iCounterTime for this type. If
                // the gate passes but there is no child, the node still returns true.
                bResult = obj.Counter(node.id, node.iCounterTime);
                if (bResult)   //这里表示counter里的工作完毕
                {
                    if (nodes != null && nodes.Count > 0)   //如果其内含节点为空，直接返回，否则继续向下查找该子节点
                    {
                        bResult = ProcessChild(obj, nodes[0], ref toDoNodes);
                    }
                }
            }
            else if (node.type == EBehaviorNodeType.Cooldown)
            {
                // obj.Cooldown receives the whole node, so it can read cdTime. As with Decorate,
                // only the first child runs, and a passing gate with no child returns true.
                bResult = obj.Cooldown(node);   
                if (bResult)   //这里表示cooldown里的工作完毕
                {
                    if (nodes != null && nodes.Count > 0)   //如果其内含节点为空，直接返回，否则继续向下查找该子节点
                    {
                        bResult = ProcessChild(obj, nodes[0], ref toDoNodes);
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Handles the two leaf types here and hands every other type, Root included, to the
        /// composite overload along with the node's own children.
        /// </summary>
        private bool ProcessChild(AIComponent obj, BTNode node, ref Queue<BTNode> toDoNodes)
        {
            if( node.type == EBehaviorNodeType.Condition )
            {
                return BTInterface.CallFunction(obj, node);
            }
            else if (node.type == EBehaviorNodeType.Action)
            {
                // Queued actions report success immediately, whatever happens when they run later,
                // so an enclosing Sequence continues past them.
                toDoNodes.Enqueue(node);

                if( node.behaviorID == 51)   //用于记录最新获得的技能id
                {
                    BTInterface.CallFunction(obj, node);
                }

                return true;
            }
            else
            {
                return ProcessChild(obj, node, node.nodes, ref toDoNodes);
            }
        }

        /// <summary>
        /// Makes five swaps of randomly chosen neighbouring pairs, each swap made or skipped at
        /// random. Lists with fewer than two entries are left as they are.
        /// </summary>
        private void ShuffleNodes(List<BTNode> nodes)
        {
            if (nodes.Count < 2)
            {
                return;
            }
            BTNode temp = null;
            for (int i = 0; i < 5; i++)
            {
                // Range with int arguments excludes the upper bound, so v1 is 0 to Count-2 and v2
                // is v1 or v1+1, both valid indices. For three nodes, v1 is 0 or 1.
                int v1 = UnityEngine.Random.Range(0, nodes.Count - 1);
                int v2 = v1 + UnityEngine.Random.Range(0, 2);
                temp = nodes[v1];
                nodes[v1] = nodes[v2];
                nodes[v2] = temp;
            }
        }

        /// <summary>
        /// Free(root) releases the whole subtree recursively and returns the root's parent. The
        /// loop ends once that parent is null.
        /// </summary>
        public void Free()
        {
            for (BTNode myNode = root; myNode != null; myNode = Free(myNode))
            {

			}
		}

		/// <summary>
		/// Frees the children below a node first, then detaches its children list, and returns the
		/// parent for the caller's loop.
		/// </summary>
		private BTNode Free(BTNode node)
		{
			if(node != null)
			{
				if(node.nodes == null)
				{
					BTNode temp = node.parent;
					node = null;
					return temp;
				}
				
				foreach(BTNode n in node.nodes)
				{
					Free(n);
				}

				node.nodes.Clear();
				node.nodes = null;
				
				BTNode parent = node.parent;
				node = null;
				return parent;
			}
			else
			{
				return null;
			}
		}
	}
}
