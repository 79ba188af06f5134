/*
 * Checks LocationTools through its one shared map. A second CreateMapControl keeps the first map
 * and token. AppendMapIcon inserts a titled icon at an index and skips an index past the end, and
 * alignment and size are set by property name.
 */
using Windows.Devices.Geolocation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Maps;
using Xunit;

namespace sollatix.cslib.Tests
{
    /// <summary>
    /// The map is made once per process, so every test asks for it with the same token.
    /// </summary>
    public class LocationToolsTests
    {
        private static MapControl Map()
        {
            LocationTools.CreateMapControl("token");
            return (MapControl)LocationTools.GetMapControl();
        }

        [Fact]
        public void CreateMapControlKeepsTheFirstToken()
        {
            MapControl map = Map();
            LocationTools.CreateMapControl("another token");

            Assert.Same(map, LocationTools.GetMapControl());
            Assert.Equal("token", map.MapServiceToken);
        }

        [Fact]
        public void AppendMapIconInsertsATitledIconAtTheIndex()
        {
            // Icons from earlier tests stay on the shared map, so positions are checked only
            // relative to the inserts at index 0.
            MapControl map = Map();
            Geopoint first = new Geopoint(new BasicGeoposition { Latitude = 48.2, Longitude = 16.37 });
            LocationTools.AppendMapIcon(0, first, "first");
            LocationTools.AppendMapIcon(0, new Geopoint(new BasicGeoposition { Latitude = 52.52, Longitude = 13.4 }), "second");

            // Inserting second at 0 pushes first to index 1, where its ZIndex is expected to read
            // 1; anchor (0.5, 1) puts the icon's bottom centre on its point.
            MapIcon icon = (MapIcon)map.MapElements[1];
            Assert.Equal("second", ((MapIcon)map.MapElements[0]).Title);
            Assert.Equal("first", icon.Title);
            Assert.Same(first, icon.Location);
            Assert.Equal(0.5, icon.NormalizedAnchorPoint.X);
            Assert.Equal(1, icon.NormalizedAnchorPoint.Y);
            Assert.Equal(1, icon.ZIndex);

            int count = map.MapElements.Count;
            // An index of count would append, so count + 1 is the first index past the end; the
            // list is expected to keep its size, with no exception.
            LocationTools.AppendMapIcon(count + 1, first, "past the end");
            Assert.Equal(count, map.MapElements.Count);
        }

        [Fact]
        public void SetsAlignmentAndSizeAndIgnoresAnUnknownProperty()
        {
            MapControl map = Map();
            LocationTools.SetMapHorizontalAlignment(HorizontalAlignment.Right);
            LocationTools.SetMapSize("Width", 300);
            LocationTools.SetMapSize("Height", 200);
            LocationTools.SetMapSize("Depth", 50);

            Assert.Equal(HorizontalAlignment.Right, map.HorizontalAlignment);
            Assert.Equal(300, map.Width);
            Assert.Equal(200, map.Height);
        }
    }
}
