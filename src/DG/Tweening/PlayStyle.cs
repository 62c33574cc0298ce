/*
 * Four tween play styles with explicit values from zero to three.
 */
namespace DG.Tweening
{
    public enum PlayStyle
    {
        One = 0,
        Restart = 1,
        Yoyo = 2,
        Incremental = 3,
    }
}
