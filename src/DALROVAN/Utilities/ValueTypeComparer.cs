/*
 * Equality comparer for structs that uses the type's own Equals and GetHashCode, for dictionaries
 * and sets keyed by value types.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DALROVAN.Utilities
{

    public class ValueTypeComparer<T> : IEqualityComparer<T> where T: struct
    {
        public bool Equals (T x, T y)
        {
            return x.Equals (y);
        }
        
        public int GetHashCode (T obj)
        {
            return obj.GetHashCode ();
        }
    }
}
