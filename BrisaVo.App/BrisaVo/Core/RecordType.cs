/*
 * Three recording modes, with byte as the underlying type.
 */
namespace BrisaVo.Core
{
    public enum RecordType : byte
    {
        Dynamic, Loop, Timed
    }
}
