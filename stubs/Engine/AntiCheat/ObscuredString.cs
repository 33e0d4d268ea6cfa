// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredString), written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds a string. A null string converts to a null ObscuredString and back.</summary>
    [Serializable]
    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            if ((object)value == null)
            {
                return null;
            }
            return value.value;
        }

        /// <summary>Compares the held strings.</summary>
        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return string.Equals((string)a, (string)b);
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return value;
        }
    }
}
