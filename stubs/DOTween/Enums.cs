// Stand-in for DOTween's enums: easing curves, loop kinds, update kinds and path kinds.
namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, OutCubic, InOutQuint, InExpo, InElastic, OutElastic, InBack, OutBack, InBounce, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum UpdateType { Normal }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}
