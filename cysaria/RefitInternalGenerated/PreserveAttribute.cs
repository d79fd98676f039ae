/*
 * Marker attribute with two public flags, AllMembers and Conditional, and no logic of its own; it
 * can be applied to most type and member kinds and is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TELVAREN.QUATELOR.ScratchPad.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
