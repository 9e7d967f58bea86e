/*
 * An act is identified by nothing more than its string code.
 */
namespace BrisaVo.App.Acts
{
    public interface IAct
    {
        string Code { get; }
    }
}
