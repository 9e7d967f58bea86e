/*
 * Holds one placed marker: an identifier fixed at construction, its label, a frame number, a time
 * and a time in seconds.
 */
using System;

namespace Golf.Model
{
    public class Marker
    {
        public string Id { get; }
        public Marker(string id)
        {
            Id = id;
        }

        public MarkerLabel Label { get; set; }
        public int FrameNo { get; set; }
        public DateTime Time { get; set; }
        public double TimeInSeconds { get; set; }
    }
}
