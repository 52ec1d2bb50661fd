/*
 * Lists the kinds of behaviour tree node: the root, selectors, sequences, parallels, a decorator,
 * a cooldown, and condition and action leaves.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 行为树节点类型
    /// </summary>
    public enum EBehaviorNodeType
    {
        Root,
        Select,
        SelectRandom,
        SelectWeight,
        Sequence,
        SequenceRandom,
        Parallel,
        ParallelAllTrue,
        ParallelWeight,
        Decorate,
        Cooldown,
        Condition,
        Action,
    }
}
