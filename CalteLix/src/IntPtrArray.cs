/*
 * Collects IntPtr values in insertion order up to a fixed size and returns its backing array,
 * whose unfilled slots stay IntPtr.Zero.
 */
using System;

namespace CalteLix
{
    public class IntPtrArray
    {

        internal Int32 m_Size = 0;
        internal Int32 m_Index = 0;
        internal IntPtr[] m_Ptrs = null;

        public IntPtrArray(Int32 size)
        {
            m_Ptrs = new IntPtr[size];
            m_Size = size;
            m_Index = 0;
        }

        public void Add(IntPtr ptr)
        {
            m_Ptrs[m_Index] = ptr;
            m_Index++;

        }

        public IntPtr[] GetIntPtrArray()
        {
            return m_Ptrs;
        }
    }
}
