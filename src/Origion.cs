/// <summary>
/// 物品的一个获取途径：跳转的界面 id、参数、按钮文字和说明
/// </summary>
public class Origion
{
    public int iGUI;
    public string[] parms;
    public string strName;
    public string strDes;
}
