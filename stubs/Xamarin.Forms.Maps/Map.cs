// Stands in for Xamarin.Forms.Maps' Map, MapType, Pin, PinType and Geocoder: a view that holds
// its type, region and pins (nothing is drawn).
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty HasScrollEnabledProperty =
            BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        public bool HasZoomEnabled
        {
            get => (bool)GetValue(HasZoomEnabledProperty);
            set => SetValue(HasZoomEnabledProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>The region last moved to (what the map shows), or null.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Sets VisibleRegion at once. In the library, MoveToRegion only asks the platform map to
        /// move, and VisibleRegion changes when that map reports back.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            if (mapSpan == null)
                throw new ArgumentNullException(nameof(mapSpan));
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public class Pin : Element
    {
        public Position Position { get; set; }
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }

        public event EventHandler Clicked;

        /// <summary>A tap on the pin's marker.</summary>
        public void SendTap() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Empty here, unlike the library's Geocoder, which converts between addresses and positions.
    /// </summary>
    public class Geocoder
    {
    }
}
