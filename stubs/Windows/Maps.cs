// Stand-in for the Windows Runtime's map control (Windows.UI.Xaml.Controls.Maps): it keeps what is
// set on it and draws nothing.
using System.Collections.Generic;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace Windows.UI.Xaml.Controls.Maps
{
    public sealed class MapControl
    {
        public string MapServiceToken { get; set; }

        public IList<MapElement> MapElements { get; } = new List<MapElement>();

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class MapElement
    {
        public int ZIndex { get; set; }
    }

    public sealed class MapIcon : MapElement
    {
        public Geopoint Location { get; set; }

        public Point NormalizedAnchorPoint { get; set; }

        public string Title { get; set; }
    }
}
