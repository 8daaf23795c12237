// Stand-in for the anti-cheat toolkit's ObscuredString: a plain string (no obfuscation in memory).
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredString
    {
        string value;

        public static implicit operator ObscuredString(string v)
        {
            ObscuredString o;
            o.value = v;
            return o;
        }

        public static implicit operator string(ObscuredString o)
        {
            return o.value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
