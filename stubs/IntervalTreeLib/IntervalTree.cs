// Stand-in for IntervalTreeLib: intervals with data, looked up by a point (a plain list scan, ends included).
using System;
using System.Collections.Generic;

namespace IntervalTreeLib
{
    public class Interval<T, D>
    {
        public D Start;
        public D End;
        public T Data;
    }

    public class IntervalTree<T, D> where D : IComparable<D>
    {
        readonly List<Interval<T, D>> intervals = new List<Interval<T, D>>();

        public void AddInterval(D begin, D end, T data)
        {
            intervals.Add(new Interval<T, D> { Start = begin, End = end, Data = data });
        }

        public List<Interval<T, D>> GetIntervals(D point)
        {
            return intervals.FindAll(i => i.Start.CompareTo(point) <= 0 && i.End.CompareTo(point) >= 0);
        }
    }
}
