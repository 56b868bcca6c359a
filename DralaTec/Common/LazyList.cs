/*
 * A generic list that also carries a settable loaded flag.
 */
using System.Collections.Generic;

namespace DralaTec.Common
{
    public class LazyList<T> : List<T>
    {
        public bool IsLoaded { get; set; }

        public LazyList()
        {
        }
    }
}
