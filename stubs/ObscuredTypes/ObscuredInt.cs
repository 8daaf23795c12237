// Stand-in for the anti-cheat toolkit's ObscuredInt: a plain int (no obfuscation in memory).
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int v)
        {
            ObscuredInt o;
            o.value = v;
            return o;
        }

        public static implicit operator int(ObscuredInt o)
        {
            return o.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
