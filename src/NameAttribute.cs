/*
 * Attribute that stores a display name and a sort order as given.
 */
using System;

/// <summary>
/// 编辑器中显示的名称和排列顺序
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class NameAttribute : Attribute
{
    public string strName;
    public int iOrder;

    public NameAttribute(string name, int order)
    {
        strName = name;
        iOrder = order;
    }
}
