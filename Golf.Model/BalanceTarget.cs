/*
 * Holds a target percentage for an identifier fixed at construction.
 */
namespace Golf.Model
{
    public class BalanceTarget
    {
        public string Id { get; }
        public BalanceTarget(string id)
        {
            Id = id;
        }

        public double Percent { get; set; }
    }
}
