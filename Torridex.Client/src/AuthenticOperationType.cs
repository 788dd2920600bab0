/*
 * Maps each operation area to the set of operation-name strings it allows, and answers whether an
 * area permits a given operation. Only Basis is defined, and it allows the two actor operations.
 */
using System.Collections.Generic;

namespace Torridex.Core
{
    /// <summary>
    /// 允许的操作（按范围）。基本范围允许角色移动与停止。
    /// </summary>
    public static class AuthenticOperationType
    {
        public static class Net
        {
            public static class Actor
            {
                public const string Movement = "Net.Actor.Movement";
                public const string Stop = "Net.Actor.Stop";
            }
        }

        public static readonly Dictionary<AuthenticOperationAreaType, HashSet<string>> Restraints = new Dictionary<AuthenticOperationAreaType, HashSet<string>>
        {
            { AuthenticOperationAreaType.Basis, new HashSet<string> { Net.Actor.Movement, Net.Actor.Stop } }
        };

        /// <summary>
        /// 这个范围是否允许这个操作。
        /// </summary>
        public static bool RestraintContains(AuthenticOperationAreaType area, string operation)
        {
            HashSet<string> operations;
            // An area with no entry allows nothing, so this returns false rather than throwing.
            return Restraints.TryGetValue(area, out operations) && operations.Contains(operation);
        }
    }

    public enum AuthenticOperationAreaType
    {
        Basis
    }
}
