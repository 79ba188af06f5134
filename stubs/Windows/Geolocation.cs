// Stand-in for the Windows Runtime's Windows.Devices.Geolocation: a point that keeps its position.
namespace Windows.Devices.Geolocation
{
    public struct BasicGeoposition
    {
        public double Latitude;
        public double Longitude;
    }

    public sealed class Geopoint
    {
        public Geopoint(BasicGeoposition position)
        {
            Position = position;
        }

        public BasicGeoposition Position { get; }
    }
}
