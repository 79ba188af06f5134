/*
 * Creates a single WinRT MapControl through reflection, then adds pin icons to it and sets its
 * alignment and size. CreateMapControl must run first, since every other method reads the shared
 * static map. Before that, or if creation failed, the other methods throw inside their try blocks
 * and do nothing. Every failure is swallowed, so callers get no signal that a change did not
 * apply.
 */
using System;
using Windows.Foundation;
using System.Reflection;
using System.Runtime.CompilerServices;
using Windows.Devices.Geolocation;

namespace sollatix.cslib
{
    public sealed class LocationTools
    {
        /// <summary>
        /// The single MapControl instance, kept as object because its type is resolved by name.
        /// </summary>
        private static object map;

        /// <summary>
        /// Creates the control only once, and only if both the MapControl and MapIcon types
        /// resolve. Later calls, even with a different token, leave the existing map and its token
        /// unchanged.
        /// </summary>
        public static void CreateMapControl(string mapServiceToken)
        {
            if (map == null)
            {
                try
                {
                    Type typeMapControl = Type.GetType("Windows.UI.Xaml.Controls.Maps.MapControl, Windows, ContentType=WindowsRuntime");
                    Type typeMapIcon = Type.GetType("Windows.UI.Xaml.Controls.Maps.MapIcon, Windows, ContentType=WindowsRuntime");


                    if (typeMapControl != null && typeMapIcon != null)
                    {
                        map = Activator.CreateInstance(typeMapControl);
                        map.GetType().GetRuntimeProperty("MapServiceToken").SetValue(map, mapServiceToken);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public static object GetMapControl()
        {
            return map;
        }
        /// <summary>
        /// Inserts a new MapIcon at position index in MapElements. An index outside 0 to the
        /// current count makes Insert throw, and the icon is dropped.
        /// </summary>
        public static void AppendMapIcon(int index, Geopoint geopoint, string title)
        {
            try
            {
                Type typeMapIcon = Type.GetType("Windows.UI.Xaml.Controls.Maps.MapIcon, Windows, ContentType=WindowsRuntime");
                Type typeMapElement = Type.GetType("Windows.UI.Xaml.Controls.Maps.MapElement, Windows, ContentType=WindowsRuntime");

                if (typeMapIcon != null && typeMapElement != null)
                {
                    var mapIcon = Activator.CreateInstance(typeMapIcon);

                    // The normalized anchor (0.5, 1) is the bottom centre of the icon image, so
                    // its tip sits on geopoint.
                    var anchorPoint = new Point(0.5, 1);

                    mapIcon.GetType().GetRuntimeProperty("Location").SetValue(mapIcon, geopoint);
                    mapIcon.GetType().GetRuntimeProperty("NormalizedAnchorPoint").SetValue(mapIcon, anchorPoint);
                    mapIcon.GetType().GetRuntimeProperty("Title").SetValue(mapIcon, title);
                    mapIcon.GetType().GetRuntimeProperty("ZIndex").SetValue(mapIcon, 1);

                    var prop = map.GetType().GetRuntimeProperty("MapElements");
                    var propValue = prop.GetValue(map);
                    prop.PropertyType.GetRuntimeMethod("Insert", new Type[] { typeof(Int32), typeMapElement }).Invoke(propValue, new Object[] { index, mapIcon });
                }
            }
            catch (Exception ex)
            {

            }
        }

        public static void SetMapHorizontalAlignment(Windows.UI.Xaml.HorizontalAlignment horizontalAlignment)
        {
            try
            {
                map.GetType().GetRuntimeProperty("HorizontalAlignment").SetValue(map, horizontalAlignment);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sets any double property named by the caller, such as Width or Height. An unknown name
        /// gives a null property, and the call fails silently.
        /// </summary>
        public static void SetMapSize(string propertyName, double value)
        {
            try
            {
                map.GetType().GetRuntimeProperty(propertyName).SetValue(map, value);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
