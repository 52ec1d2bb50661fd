/*
 * Frame-sync record listing unit ids; unitList starts empty, and the caller appends each unit
 * after construction.
 */
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 服务器给出的全部在场单位（iRole 为 -1）
    /// </summary>
    public class FrameRoleSync : FrameSync
    {
        public List<int> unitList = new List<int>();

        public FrameRoleSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.ERoleSync)
        {
        }
    }
}
