/*
 * Generic endpoint pair; the constructor chains to this() so the struct is fully assigned before
 * the auto-properties are set.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 闭区间 [Start, End]
    /// </summary>
    public struct Interval<T>
    {
        public T Start { get; set; }
        public T End { get; set; }

        public Interval(T start, T end)
            : this()
        {
            Start = start;
            End = end;
        }
    }
}
