// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredInt), written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds an int; arithmetic and comparison go through the int conversion.</summary>
    [Serializable]
    public struct ObscuredInt
    {
        private int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        /// <summary>A plain reversible transform of the value with the key.</summary>
        public static int Encrypt(int value, int key)
        {
            return value ^ key;
        }

        /// <summary>Undoes Encrypt with the same key.</summary>
        public static int Decrypt(int value, int key)
        {
            return value ^ key;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.value;
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.value + 1);
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
