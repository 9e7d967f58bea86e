/*
 * Act identified only by its string code. It compares equal to other acts and to plain strings,
 * and a string converts to it implicitly.
 */
using System;

namespace BrisaVo.App.Acts.Store
{
    internal class AmorphAct : IAct, IEquatable<string>
    {
        public string Code { get; }

        public AmorphAct(string code)
        {
            Code = code;
        }

        public override string ToString()
        {
            return Code;
        }

        /// <summary>
        /// Any IAct with the same code is equal, whatever its concrete type; GetHashCode uses the
        /// code to match.
        /// </summary>
        public bool Equals(IAct other)
        {
            return string.Equals(Code, other.Code);
        }

        /// <summary>
        /// Calls the string overload of Equals, so codes are compared exactly and case-sensitively.
        /// </summary>
        public bool Is(string other)
        {
            return Equals(other);
        }

        public bool Equals(string other)
        {
            return Code == other;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is IAct && Equals((IAct) obj);
        }

        public override int GetHashCode()
        {
            return (Code != null ? Code.GetHashCode() : 0);
        }

        public static implicit operator AmorphAct(string code)
        {
            return new AmorphAct(code);
        }
    }
}
