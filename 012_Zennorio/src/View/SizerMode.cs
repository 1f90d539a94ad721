/*
 * Lists sizing modes: a fixed size or a relative one.
 */
namespace Zennorio.View
{
    enum SizerMode
    {
        FixSize,
        Relative
    }
}
