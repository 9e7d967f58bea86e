/*
 * The view model of a control that a performer places in a panel; the navigator sets its View to
 * the control and hands it its arguments.
 */
namespace Golf.Core
{
    public class ControlViewModel : BaseViewModel
    {
    }
}
