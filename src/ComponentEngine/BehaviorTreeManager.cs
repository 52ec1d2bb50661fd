/*
 * Loads AI behaviour trees from XML and caches them by file name. A pipe-separated interface
 * table, read before the first build, maps each script name to a behaviour id and an expected
 * parameter count. Build reads the XML and turns each element into a BTNode. ComputeParms then
 * parses the element's compile_script call into the node's id, behaviorID and parameter arrays.
 * Files come from the AI directory on disk or, when the constructor gets false, from Unity
 * Resources. GetBT builds a tree on first request and returns the cached one afterwards, and
 * FreeBT frees and forgets every cached tree.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ComponentEngine
{
    public class BehaviorTreeManager
    {
        // 保存BT
        private Dictionary<string, BehaviorTree> allBehaviorTree;

        // 保存中文脚本名-函数编号
        private Dictionary<string, int> interfaceTable;

        // 保存函数编号-参数个数
        private Dictionary<string, int> paramTable;
        /// <summary>
        /// Set after the first ReadInterfaceTable call even if some lines failed to parse, so Build
        /// reads the table only once.
        /// </summary>
        private bool isReadTable;
        /// <summary>
        /// Chooses between reading files from disk under Resource.AI_DIR and loading TextAssets
        /// through Resources.Load.
        /// </summary>
        private bool isExternalRes;

        public static float LIMIT_TIME = 0.3f; //应该跟it约定
        public BehaviorTreeManager(bool externalRes = true)
        {
            allBehaviorTree = new Dictionary<string, BehaviorTree>();
            interfaceTable = new Dictionary<string, int>();
            paramTable = new Dictionary<string, int>();
            isExternalRes = externalRes;
        }

        /// <summary>
        /// Each line has the form name|paramCount|behaviorId. For example, F|2|5 maps F to
        /// behaviour 5 with two expected parameters. A repeated name keeps its first entry. A line
        /// with too few fields or non-numeric counts is logged and skipped without stopping the
        /// read.
        /// </summary>
        public void ReadInterfaceTable()
        {
            StreamReader sr = null;
            if (isExternalRes)
            {
                string path = Resource.AI_DIR + "bt_interface.ini";
                sr = new StreamReader(path);
            }
            else
            {
                TextAsset ta = (TextAsset)Resources.Load(Resource.AI_DIR + "bt_interface.ini", typeof(TextAsset));
                MemoryStream ms = new MemoryStream(ta.bytes);
                sr = new StreamReader(ms);
            }
            if (sr != null)
            {
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    try
                    {
                        string[] fields = line.Split(new char[] { '|' });
                        if (interfaceTable.ContainsKey(fields[0]))
                        {
                            continue;
                        }
                        // The count is parsed before anything is added, and the id is parsed
                        // inside the first Add. A bad line therefore adds neither entry, and the
                        // two tables keep the same keys.
                        int paramCount = int.Parse(fields[1]);
                        interfaceTable.Add(fields[0], int.Parse(fields[2]));
                        paramTable.Add(fields[0], paramCount);

						fields = null;
                    }
                    catch (Exception innerE)
                    {
                        Debuger.Log(innerE.ToString());
                    }
                }

                sr.Close();
                sr = null;
            }
            isReadTable = true;
        }

        /// <summary>
        /// Returns null for an empty name or for any load or parse error. Such results are not
        /// cached, so the next GetBT for that name tries again.
        /// </summary>
        BehaviorTree Build(string name)
        {
            if (!isReadTable)
            {
                ReadInterfaceTable();
            }

            if (name == null || name == string.Empty)
            {
                return null;
            }

            BehaviorTree bt = new BehaviorTree();
            // The counter restarts for every tree. Cooldown and decorator ids therefore run
            // 100000, 100001 and so on in document order within one tree, and repeat across trees.
            int temp_id = 100000;  //每段xml的id不会这么夸张，超过这个数值，说明一定出错
            BTNode root = new BTNode();
            bt.SetRoot(root);

            try
            {
                XmlDocument xml = null;
                if (isExternalRes)
                {
                    xml = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by the file are not
                    // fetched.
                    xml.XmlResolver = null;
                    xml.Load(Resource.AI_DIR + name);
                }
                else
                {
                    TextAsset ta = (TextAsset)Resources.Load(Resource.AI_DIR + name, typeof(TextAsset));
                    MemoryStream ms = new MemoryStream(ta.bytes);
                    xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.Load(ms);
                }
                
                // The document element must be named Node, and its children become the root's
                // children. Any other name makes SelectSingleNode return null, and the build fails
                // into the catch below.
                XmlNodeList nodeList = xml.SelectSingleNode("Node").ChildNodes;
                ReadXmlNode(root, nodeList, ref temp_id);
                // The tree is cached only after it has been read completely.
                allBehaviorTree[name] = bt;

                xml = null;
                return bt;
            }
            catch (Exception ex)
            {
                Debuger.LogError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Recursively turns each element child into a BTNode under parent and returns the sum of
        /// their weight attributes, skipping text and comment nodes. A missing id, or a missing or
        /// non-numeric cd or count, makes the parse throw. Build catches this and returns a null
        /// tree.
        /// </summary>
        int ReadXmlNode(BTNode parent, XmlNodeList nodeList, ref int temp_id)
        {
            int weight = 0;
            if (nodeList == null)
            {
                return weight;
            }

            // Assigned even when there are no element children, so leaves read from XML end up
            // with an empty list.
            parent.nodes = new List<BTNode>();
            foreach (XmlNode node in nodeList)
            {
                XmlElement xmlElement = node as XmlElement;
                if (xmlElement == null)
                {
                    continue;
                }

                int id = int.Parse(xmlElement.GetAttribute("id"));

                EBehaviorNodeType type = GetType(xmlElement.GetAttribute("type"));

                int iweight = 0;
                string strWeight = xmlElement.GetAttribute("weight");
                if (strWeight != null && strWeight != string.Empty)
                {
                    iweight = int.Parse(strWeight);
                }

                BTNode btNode = new BTNode();
                btNode.id = id;
                btNode.type = type;
                btNode.weight = iweight;
                btNode.parent = parent;
                btNode.behaviorName = xmlElement.GetAttribute("script");
                // The sum uses each child's own weight attribute, so children weighted 3 and 7
                // return 10. A probableselector child adds its attribute weight here before its
                // stored weight is replaced by its children's sum.
                weight += btNode.weight;
                if (type == EBehaviorNodeType.Cooldown)
                {
                    // Cooldown and decorator nodes take their id from the running counter instead
                    // of the id attribute. ComputeParms below still replaces it if the element has
                    // a recognised compile_script.
                    btNode.id = temp_id;
                    // cd is parsed with the invariant culture, so it must use a dot as the decimal
                    // separator.
                    btNode.cdTime = float.Parse(xmlElement.GetAttribute("cd"), CultureInfo.InvariantCulture);

                    temp_id++;
                }
                else if (type == EBehaviorNodeType.Decorate)
                {
                    btNode.id = temp_id;
                    btNode.iCounterTime = int.Parse(xmlElement.GetAttribute("count"));

                    temp_id++;
                }

                ComputeParms(ref btNode, xmlElement.GetAttribute("compile_script"));

                parent.nodes.Add(btNode);

                if (btNode.type == EBehaviorNodeType.SelectWeight)
                {
                    btNode.weight = ReadXmlNode(btNode, node.ChildNodes, ref temp_id);
                }
                else
                {
                    ReadXmlNode(btNode, node.ChildNodes, ref temp_id);
                }
            }

            return weight;
        }

        public BehaviorTree GetBT(string name)
        {
            if (name == null || name == string.Empty)
            {
                return null;
            }
            if (allBehaviorTree.ContainsKey(name))
            {
                return allBehaviorTree[name];
            }
            else
            {
                return Build(name);
            }
        }

        /// <summary>
        /// Frees each tree's nodes and empties the cache, so later GetBT calls load the files
        /// again.
        /// </summary>
        public void FreeBT()
        {
            foreach (BehaviorTree bt in allBehaviorTree.Values)
            {
                bt.Free();
            }
            allBehaviorTree.Clear();
        }

        /// <summary>
        /// Maps the XML type attribute to a node type by exact, case-sensitive match. An empty or
        /// unknown value gives Root, which ProcessChild treats as a pass-through to the first
        /// child.
        /// </summary>
        EBehaviorNodeType GetType(string s)
        {
            EBehaviorNodeType type = EBehaviorNodeType.Root;
            if(s == null)
            {
                return type;
            }
            if (s.Equals("selector"))
            {
                type = EBehaviorNodeType.Select;
            }
            else if (s.Equals("randomselector"))
            {
                type = EBehaviorNodeType.SelectRandom;
            }
            else if (s.Equals("probableselector"))
            {
                type = EBehaviorNodeType.SelectWeight;
            }
            else if (s.Equals("sequence"))
            {
                type = EBehaviorNodeType.Sequence;
            }
            else if (s.Equals("randomsequence"))
            {
                type = EBehaviorNodeType.SequenceRandom;
            }
            else if (s.Equals("parallel"))
            {
                type = EBehaviorNodeType.Parallel;
            }
            else if (s.Equals("strictparallel"))  //全真才算true
            {
                type = EBehaviorNodeType.ParallelAllTrue;
            }
            else if (s.Equals("hybirdparallel"))     //大于权重数量的真才算true
            {
                type = EBehaviorNodeType.ParallelWeight;
            }
            else if (s.Equals("decorator"))
            {
                type = EBehaviorNodeType.Decorate;
            }
            else if (s.Equals("cooldown"))
            {
                type = EBehaviorNodeType.Cooldown;
            }
            else if (s.Equals("condition"))
            {
                type = EBehaviorNodeType.Condition;
            }
            else if (s.Equals("action"))
            {
                type = EBehaviorNodeType.Action;
            }

            return type;
        }

        /// <summary>
        /// Parses a compile_script of the form Name(id,arg,...) against the interface table. For
        /// F(7,target=1,'enemy') with F in the table, the text between the first '(' and the last
        /// ')' is 7,target=1,'enemy'. node.id becomes 7, the value after '=' goes into parmV as
        /// {1}, and the quoted entry loses its first and last characters, giving parmStr {enemy}. A
        /// name not in the table leaves behaviorID, parmV and parmStr untouched.
        /// </summary>
        void ComputeParms(ref BTNode node, string compile_script)
        {
            if (compile_script == null || compile_script == string.Empty)
            {
                return;
            }
            int paramCount = 0;
            string[] oneScript = compile_script.Split(new char[] { '(' });
            if (oneScript != null &&
                interfaceTable.ContainsKey(oneScript[0]))
            {
                node.behaviorID = interfaceTable[oneScript[0]];
                paramCount = paramTable[oneScript[0]];
                //获得倒数第一个)的位置
                int endIndex = oneScript[1].LastIndexOf(")");
                //获得参数个数
                string strScript = oneScript[1].Substring(0, endIndex);

                string[] scriptArrays = strScript.Split(new char[] { ',' });
                if (scriptArrays != null && scriptArrays.Length > 0)
                {
                    node.id = int.Parse(scriptArrays[0]);
                    // A first pass sizes the two arrays by counting quoted and unquoted entries,
                    // skipping empty ones such as those left by a trailing comma. The second pass
                    // then fills both arrays in order.
                    int convertCount = 0;
                    int strCount = 0;
                    for (int i = 1; i < scriptArrays.Length; i++)
                    {
                        if (scriptArrays[i] == string.Empty)
                        {
                            continue;
                        }

                        if (scriptArrays[i].Contains("'"))
                        {
                            strCount++;
                        }
                        else
                        {
                            convertCount++;
                        }
                    }

                    node.parmV = new double[convertCount];
                    node.parmStr = new string[strCount];

                    convertCount = 0;
                    strCount = 0;

                    for (int i = 1; i < scriptArrays.Length; i++)
                    {
                        if (scriptArrays[i] == string.Empty)
                        {
                            continue;
                        }
                        if (scriptArrays[i].Contains("="))
                        {
                            string[] keyValue = scriptArrays[i].Split(new char[] { '=' });

                            if (keyValue[1].Contains("'"))
                            {
                                node.parmStr[strCount++] = keyValue[1].Substring(1, keyValue[1].Length - 2);
                            }
                            else
                            {
                                node.parmV[convertCount++] = Convert.ToDouble(keyValue[1], CultureInfo.InvariantCulture);
                            }
                            keyValue = null;
                        }
                        else if (scriptArrays[i].Contains("'"))
                        {
                            node.parmStr[strCount++] = scriptArrays[i].Substring(1, scriptArrays[i].Length - 2);
                        }
                        else
                        {
                            node.parmV[convertCount++] = Convert.ToDouble(scriptArrays[i], CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            // When the script supplies more values than the table's count, the last parmV value
            // becomes cdTime. For example, a table count of 2 with arguments 4, 5 and 1.5 sets
            // cdTime to 1.5. The count includes both arrays, but cdTime is read from parmV.
            if (paramCount > 0)
            {
                int count = 0;
                if (node.parmV != null)
                {
                    count += node.parmV.Length;
                }
                if (node.parmStr != null)
                {
                    count += node.parmStr.Length;
                }
                if (paramCount < count)  //如果超过配置表约定的参数,cd时间为非实时修改
                {
                    node.cdTime = (float)node.parmV[node.parmV.Length - 1];
                }
            }
        }
    }



    /// <summary>
    /// 节点
    /// </summary>
    public class BTNode
    {
        /// <summary>
        /// Set from the XML id attribute. It is replaced by a counter value for cooldown and
        /// decorator nodes, and by the first compile_script argument when the script is recognised.
        /// </summary>
        public int id;   //节点ID
        //node
        public EBehaviorNodeType type;   //节点类型
        /// <summary>
        /// BehaviorTree.Free follows this to climb back up after freeing a subtree.
        /// </summary>
        public BTNode parent;             //父节点
        /// <summary>
        /// Null until ReadXmlNode assigns a list. ProcessChild uses only the first entry for Root,
        /// Decorate and Cooldown nodes.
        /// </summary>
        public List<BTNode> nodes;        //子节点

        //behavior
        public int behaviorID;        //行为脚本执行ID
        /// <summary>
        /// Meaning depends on the node. Under a probableselector it is this child's share of the
        /// draw, on a probableselector it is the sum of its children's weights, and on a
        /// hybirdparallel it is the success threshold.
        /// </summary>
        public int weight;            //行为权重

        //cooldown
        public float cdTime;          //cd时间

        //decorate
        public int iCounterTime;      //counter计数器

        /// <summary>
        /// Holds the unquoted compile_script arguments in order, and BTInterface casts them to the
        /// types each call needs.
        /// </summary>
        public double[] parmV;       //参数（主角色动作由服务器参数验证通过，传递给客户端主角色，客户端在此基础上加入参数）
        public string[] parmStr;     //字符串类型参数
        //debug
		public string behaviorName;     //行为脚本中文名
		public bool loop;              //测试用，是否循环执行
    }
}
