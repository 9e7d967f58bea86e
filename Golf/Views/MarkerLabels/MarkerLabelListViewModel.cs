/*
 * Edits the marker labels loaded from the repository by keeping two parallel lists, matched by Id:
 * the model list _markers and the bound row view models in Markers. Loading fills both lists, and
 * adding or removing a marker changes both. Edits made in a row stay only in its view model until
 * save copies each row back onto its model by Id and hands the whole model list to the repository.
 * Cancel closes the view without that copy or the save call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Golf.Core;
using Golf.Extensions;
using Golf.Model;
using Golf.Repo.Markers;
using BrisaVo.App;

namespace Golf.Views.MarkerLabels
{
    public class MarkerLabelListViewModel : BaseViewModel
    {
        private readonly IList<string> _colors;
        public ObservableCollection<MarkerLabelVm> Markers { get; set; }
        public MarkerLabelVm SelectedMarker { get; set; }

        
        private readonly IMarkerLabelRepository _repository;
        private IList<MarkerLabel> _markers;
        private readonly IList<int> _shortCuts;
        
        public MarkerLabelListViewModel()
        {
            // In the designer the constructor stops here, so the repository, the lists and all
            // commands stay null.
            if (InDesignMode()) return;
            _colors = ColorPair.GetBackgroundColors();
            // Shortcut choices are the digits 1 through 9 followed by 0, ten entries in all and in
            // that order.
            _shortCuts = Enumerable.Range(1,9).ToList();
            _shortCuts.Add(0);
            _repository = Di.Get<IMarkerLabelRepository>();
            Loaded = new Command(init);
            Markers = new ObservableCollection<MarkerLabelVm>();
            CancelCommand = new Command(cancel);
            SaveCommand = new Command(save);
            AddNewCommand = new Command(addNew);
        }

        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand AddNewCommand { get; set; }

        private void init()
        {
            _markers = _repository.Get();
            // Every row shares the same colour and shortcut list instances and gets removeMarker
            // as its remove callback.
            Markers.AddRange(_markers.Select(x => MarkerLabelVm.Create(x, _colors, _shortCuts, removeMarker)));
        }

        private void removeMarker(string id)
        {
            // Both lists must stay in step, because First throws if either one has no entry with
            // this Id.
            Markers.Remove(Markers.First(x => x.Id == id));
            _markers.Remove(_markers.First(x => x.Id == id));
        }

        private void addNew()
        {
            var newMarker = MarkerLabel.Create(_markers);
            _markers.Add(newMarker);
            Markers.Add(MarkerLabelVm.Create(newMarker, _colors, _shortCuts, removeMarker));
        }

        private void save()
        {
            mapToModel();
            _repository.Save(_markers);
            CloseView();
        }

        private void mapToModel()
        {
            foreach (var markerVm in Markers)
            {
                // Every row must still have a model with its Id in _markers, otherwise First
                // throws and nothing is saved.
                markerVm.MapTo(_markers.First(x => x.Id == markerVm.Id));
            }
        }

        private void cancel()
        {
            CloseView();
        }
    }

    public class MarkerLabelVm
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int ShortCut { get; set; }
        public string Color { get; set; }
        public IList<string> Colors { get; set; }
        public IList<int> ShortCuts { get; set; }
        public ICommand Remove { get; set; }

        public override string ToString()
        {
            return Name ?? "";
        }

        /// <summary>
        /// The Remove command captures the model's Id at creation, so later edits to the row's Id
        /// do not change which marker it removes.
        /// </summary>
        public static MarkerLabelVm Create(MarkerLabel marker, IList<string> colors, IList<int> shortCuts, System.Action<string> removeMarker)
        {
            return new MarkerLabelVm
            {
                Id = marker.Id,
                Color = marker.Color,
                Name = marker.Name,
                Colors = colors,
                ShortCut = marker.ShortCut,
                ShortCuts = shortCuts,
                Remove = new Command(() =>
                {
                    removeMarker(marker.Id);
                })
            };
        }

        public void MapTo(MarkerLabel marker)
        {
            marker.Color = Color;
            marker.Name = Name;
            marker.ShortCut = ShortCut;
        }
    }
}
