// Stand-in for the Windows Runtime's Windows.UI.Xaml: the alignment that src sets on the map.
namespace Windows.UI.Xaml
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
