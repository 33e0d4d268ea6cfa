// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredBool), written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds a bool.</summary>
    [Serializable]
    public struct ObscuredBool
    {
        private bool value;

        private ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
