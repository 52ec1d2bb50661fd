namespace ComponentEngine
{
	/// <summary>
	/// 受击位移结束。
	/// </summary>
	public delegate void ShiftEndDelegate(DomeUnitCore unit);
}
