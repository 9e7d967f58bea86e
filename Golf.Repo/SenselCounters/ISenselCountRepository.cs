/*
 * Stores sensel counter stats per serial number and copies them to a path.
 */
using Golf.Model;

namespace Golf.Repo.SenselCounters
{
    public interface ISenselCountRepository
    {
        SenselCounterStats Get(string serialNumber);
        void Save(SenselCounterStats stats);
        void CopyStatsTo(string serialNumber, string path);
    }
}
