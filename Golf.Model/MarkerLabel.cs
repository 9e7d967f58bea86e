/*
 * Defines the labels that users attach to markers and builds preset label lists for several
 * activities. Every preset and every new label goes through Create. Create gives each label a
 * generated id, the first palette colour not used by the labels passed in, and the lowest free
 * shortcut from the requested one up to 9. The preset builders add labels one at a time, so each
 * Create call sees the labels added before it. This keeps colours and shortcuts distinct within a
 * list, as long as the palette and shortcuts last.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Tools;

namespace Golf.Model
{
    public class MarkerLabel
    {
        public string Id { get; set; }
        
        public static string StartCrop = "Start";
        public static string FinishCrop = "Finish";
 
        public string Color { get; set; }
        public string Name { get; set; }
        public int ShortCut { get; set; }
        public bool IsCrop { get; set; }

        public static IList<MarkerLabel> GetDefaultList()
        {
            var list = new List<MarkerLabel>();
            list.Add(Create(list, "Set", 1));
            list.Add(Create(list, "Top", 2));
            list.Add(Create(list, "Contact", 3));
            list.Add(Create(list, "Swing Up", 4));
            // "Other" asks for shortcut 0; no earlier label in the list uses 0, so it keeps 0.
            list.Add(Create(list, "Other", 0));
            return list;
        }

        public static IList<MarkerLabel> GetDefaultListPitcher()
        {
            var list = new List<MarkerLabel>();
            list.Add(Create(list, "Wind-up", 1));
            list.Add(Create(list, "Stride", 2));
            list.Add(Create(list, "Late cocking", 3));
            list.Add(Create(list, "Acceleration", 4));
            list.Add(Create(list, "Deceleration", 5));
            list.Add(Create(list, "Follow through", 6));
            list.Add(Create(list, "Other", 0));
            return list;
        }

        public static IList<MarkerLabel> GetDefaultListSensorGripBaseball()
        {
            var list = new List<MarkerLabel>();
            list.Add(Create(list, "Impact", 1));
            list.Add(Create(list, "t0", 2));
            list.Add(Create(list, "t1", 3));
            list.Add(Create(list, "Other", 0));
            return list;
        }

        public static IList<MarkerLabel> GetDefaultListSensorGripGolf()
        {
            var list = new List<MarkerLabel>();
            list.Add(Create(list, "Impact", 1));
            list.Add(Create(list, "Top", 2));
            list.Add(Create(list, "Horizontal", 3));
            list.Add(Create(list, "Click", 4));
            list.Add(Create(list, "Other", 0));
            return list;
        }
        
        /// <summary>
        /// Passes a null name and shortcut 0, so the label is named from the list count and gets
        /// the lowest free shortcut from 0.
        /// </summary>
        public static MarkerLabel Create(IList<MarkerLabel> existingLabels)
        {
            return Create(existingLabels, null, 0);
        }

        public static MarkerLabel Create(IList<MarkerLabel> existingLabels, string name, int shortCut)
        {
            // Steps up from the requested shortcut while it is taken: with shortcuts 1, 2 and 3 in
            // use, a request for 1 yields 4. The search stops at 9, so 9 is returned even when
            // taken. A request above 9 is kept unchanged.
            while (shortCut < 9)
            {
                if (existingLabels.All(x => x.ShortCut != shortCut))
                {
                    break;
                }
                shortCut++;
            }

            var color = ColorPair.GetNextColorPair(existingLabels);
            return new MarkerLabel
            {
                Name = name ?? $"Marker #{(existingLabels.Count + 1)}",
                Color = color.BackgroundColor,
                Id = IdGenerator.NextId(),
                ShortCut = shortCut,
            };
        }
    }
}
