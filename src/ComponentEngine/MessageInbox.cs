/*
 * Plain data holder for a message target: a role id, the target object, a stored message list and
 * two state flags.
 */
namespace ComponentEngine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 接收消息箱
    /// </summary>
    public class MessageInbox
    {
        public int iRoleKeyId;       //永远只有一个roleid
        public System.Object location; //<-目标对象
        public List<System.Object> stack;   //<-存储消息堆栈
        public bool isDirty;
        public bool isReady;
        
    }
}
