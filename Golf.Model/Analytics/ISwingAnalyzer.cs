/*
 * Contract for turning a recorded session into a swing analysis result.
 */
using Golf.Model.Sessions;

namespace Golf.Model.Analytics
{
    public interface ISwingAnalyzer
    {
        SwingAnalyzeResult Analyze(ISession session);
    }
}
