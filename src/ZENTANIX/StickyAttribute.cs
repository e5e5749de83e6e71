/*
 * Empty PropertyAttribute marker that carries no data of its own.
 */
using UnityEngine;

namespace ZENTANIX
{
    public class StickyAttribute : PropertyAttribute
    {
        public StickyAttribute()
        {
        }
    }
}
