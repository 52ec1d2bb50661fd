/*
 * Keeps (interval, value) entries in a plain list in insertion order, so every lookup is a linear
 * scan rather than a tree search. Delete removes one matching entry at most. Overlap queries copy
 * their matches into a new list, which is why callers may delete entries while iterating a result.
 * Endpoints are compared only through IComparable, and nothing checks that Start <= End.
 */
using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 区间表：保存 (区间, 值)，允许重复区间；查询返回快照，可在遍历中删除
    /// </summary>
    public class IntervalTree<TKey, TValue> where TKey : IComparable<TKey>
    {
        private List<KeyValuePair<Interval<TKey>, TValue>> items = new List<KeyValuePair<Interval<TKey>, TValue>>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(TKey start, TKey end, TValue value)
        {
            items.Add(new KeyValuePair<Interval<TKey>, TValue>(new Interval<TKey>(start, end), value));
        }

        /// <summary>
        /// 删除第一条区间完全相同的记录；给出零宽区间 [low, low] 且没有完全相同的记录时，删除第一条起点为 low 的记录
        /// </summary>
        public bool Delete(Interval<TKey> interval)
        {
            int index = items.FindIndex(delegate (KeyValuePair<Interval<TKey>, TValue> item)
            {
                return item.Key.Start.CompareTo(interval.Start) == 0 && item.Key.End.CompareTo(interval.End) == 0;
            });
            // The fallback applies only to zero-width queries: Delete([5,5]) with [5,9] stored and
            // no [5,5] removes [5,9], the first entry starting at 5.
            if (index < 0 && interval.Start.CompareTo(interval.End) == 0)
            {
                index = items.FindIndex(delegate (KeyValuePair<Interval<TKey>, TValue> item)
                {
                    return item.Key.Start.CompareTo(interval.Start) == 0;
                });
            }
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// 与 query 相交（含端点）的全部记录，按加入顺序
        /// </summary>
        public IEnumerable<KeyValuePair<Interval<TKey>, TValue>> GetIntervalsOverlappingWith(Interval<TKey> query)
        {
            List<KeyValuePair<Interval<TKey>, TValue>> result = new List<KeyValuePair<Interval<TKey>, TValue>>();
            foreach (KeyValuePair<Interval<TKey>, TValue> item in items)
            {
                // Closed-interval overlap: [1,3] and [3,6] match because 1 <= 6 and 3 <= 3, while
                // [1,3] and [4,6] do not because 4 > 3.
                if (item.Key.Start.CompareTo(query.End) <= 0 && query.Start.CompareTo(item.Key.End) <= 0)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
