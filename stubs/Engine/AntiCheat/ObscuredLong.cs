// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredLong), written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds a long; arithmetic and comparison go through the long conversion.</summary>
    [Serializable]
    public struct ObscuredLong
    {
        private long value;

        private ObscuredLong(long value)
        {
            this.value = value;
        }

        /// <summary>A plain reversible transform of the value with the key.</summary>
        public static long Encrypt(long value, long key)
        {
            return value ^ key;
        }

        /// <summary>Undoes Encrypt with the same key.</summary>
        public static long Decrypt(long value, long key)
        {
            return value ^ key;
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
