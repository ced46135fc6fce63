/*
 * Builds a tabbed page with three tabs for connections, sent invites and received invites, plus a
 * secondary "Home" toolbar item. On Android the tab bar sits at the bottom; on iOS the constructor
 * tries to badge a toolbar item with the stored badge count. Choosing Home replaces the app's root
 * page instead of pushing onto the current stack.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Care_Circle : Xamarin.Forms.TabbedPage
    {
        public Care_Circle()
        {
            InitializeComponent();
            // Affects only Android: tabs move to the bottom, with a white selected item and
            // whitesmoke unselected items.
            this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom).SetBarItemColor(Color.WhiteSmoke).SetBarSelectedItemColor(Color.White);

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        // This runs before the Home item is added below, so ToolbarItems holds
                        // only items declared in XAML; any exception is written to the console so
                        // page construction still finishes.
                        try
                        {
                            if (ToolbarItems.Count > 0)
                            {
                                DependencyService.Get<IToolbarItemBadgeService>()
                                    .SetBadge(this, ToolbarItems[1],
                                        Settings.badgeCount.ToString() ?? "",
                                        (Color)Xamarin.Forms.Application.Current.Resources["lightCreamColor"],
                                        (Color)Xamarin.Forms.Application.Current.Resources["darkBlueColor"]);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }

                        break;
                    }
            }

            // Records a screen view each time this page is constructed.
            Segment_Analytics.Segment_Screen("Care Circle");

            // Tabs appear in the order they are added.
            Children.Add(new CareCircle.Connections() { IconImageSource = "ic_connections.png", Padding = 10, Title = "Connections" });
            Children.Add(new CareCircle.Pending_Invites() { IconImageSource = "ic_sent_requests.png", Padding = 10, Title = "Sent" });
            Children.Add(new CareCircle.Recieved_Invites() { IconImageSource = "ic_received_requests.png", Padding = 10, Title = "Recieved" });

            var tm = new ToolbarItem
            {
                IconImageSource = "ic_home.png",
                Priority = 1,
                Order = ToolbarItemOrder.Secondary,
                Text = "Home"
            };

            tm.Clicked += Tm_Clicked;
            ToolbarItems.Add(tm);
        }

        private void Tm_Clicked(object sender, EventArgs e)
        {
            // Assigning MainPage discards this page and its navigation history, so going back
            // cannot return here.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new HomePage())
            {
                BarBackgroundColor = Color.FromHex("#393f4d"),
                BarTextColor = Color.White
            };
        }
    }
}
