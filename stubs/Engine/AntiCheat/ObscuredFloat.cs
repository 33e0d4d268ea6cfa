// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredFloat), written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds a float; arithmetic and comparison go through the float conversion.</summary>
    [Serializable]
    public struct ObscuredFloat
    {
        private float value;

        private ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
