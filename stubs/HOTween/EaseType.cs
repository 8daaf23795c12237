// Stand-in for HOTween's EaseType: the ease curves the game names, plus the linear default.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInOutElastic,
        EaseOutBounce,
    }
}
