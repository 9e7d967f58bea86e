/*
 * Loads the marker label list and saves a given list whole.
 */
using System.Collections.Generic;
using Golf.Model;

namespace Golf.Repo.Markers
{
    public interface IMarkerLabelRepository
    {
        IList<MarkerLabel> Get();
        void Save(IList<MarkerLabel> markers);
    }
}
