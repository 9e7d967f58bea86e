/*
 * Marks the view models that the navigator opens; their views are found by name.
 */
namespace Golf.Core
{
    public interface IViewModel
    {
    }
}
