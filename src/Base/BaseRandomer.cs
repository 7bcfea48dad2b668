using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Deals the divisions 0..count-1 (e.g. map quadrants) in a random order, each once per round,
    /// so successive draws spread over all of them; a new round starts when all were dealt.
    /// </summary>
    public class BaseRandomer
    {
        readonly int count;
        readonly List<int> left = new List<int>();

        public BaseRandomer(int count)
        {
            this.count = count;
        }

        public int GetOrderedDivision()
        {
            if (left.Count == 0)
                for (int i = 0; i < count; i++)
                    left.Add(i);
            int k = UnityEngine.Random.Range(0, left.Count);
            int division = left[k];
            left.RemoveAt(k);
            return division;
        }
    }
}
