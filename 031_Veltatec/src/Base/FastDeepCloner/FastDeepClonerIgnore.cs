/*
 * Marker attribute carrying no data; only its presence on a member matters.
 */
using System;

namespace Veltatec.Base.FastDeepCloner
{
    public sealed class FastDeepClonerIgnore : Attribute
    {
        public FastDeepClonerIgnore() { }

    }
}
