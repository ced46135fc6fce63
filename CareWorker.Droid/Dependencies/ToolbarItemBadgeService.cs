/*
 * Draws a text badge on a Xamarin.Forms toolbar item on Android by finding the native support
 * Toolbar in the current activity and mapping the Forms item's position to a native menu item.
 * Both methods queue the work on the main thread, do nothing when the toolbar isn't found or the
 * value is null or empty, and pass the chosen menu item to BadgeDrawable.SetBadgeText with colors
 * converted to Android colors. They differ only when the native menu holds two or fewer items:
 * SetBadge shifts to the previous index, while SetBadge_1 keeps the same index.
 */
using System;
using CareWorker.Interfaces;
using CareWorker.Views;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace CareWorker.Droid.Dependencies
{
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        /// <summary>
        /// Returns at once; the badge is applied later on the main thread, so callers can't assume
        /// it is shown when this returns.
        /// </summary>
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var toolBar = ((Android.App.Activity)MainActivity.ActivityContext).FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
                if (toolBar != null && !string.IsNullOrEmpty(value))
                {
                    // The item's position among the page's Forms toolbar items is used as its
                    // position in the native menu, so both lists must be in the same order.
                    var itemIndex = page.ToolbarItems.IndexOf(item);
                    // With more than two native items the index is used directly, e.g. menu size 3
                    // and itemIndex 1 gives menu item 1.
                    if (toolBar.Menu.Size() > itemIndex && toolBar.Menu.Size() > 2)
                    {
                        var menuItem = toolBar.Menu.GetItem(itemIndex);
                        BadgeDrawable.SetBadgeText((Android.App.Activity)MainActivity.ActivityContext, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                    else if (toolBar.Menu.Size() > itemIndex)
                    {
                        // With two or fewer native items the badge moves to the previous item,
                        // e.g. size 2 and itemIndex 1 gives menu item 0.
                        var menuItem = toolBar.Menu.GetItem(itemIndex);
                        try
                        {
                            // If this lookup throws, the empty catch keeps the item already
                            // fetched at itemIndex.
                            menuItem = toolBar.Menu.GetItem(itemIndex - 1);
                        }
                        catch (Exception ex) { }
                        BadgeDrawable.SetBadgeText((Android.App.Activity)MainActivity.ActivityContext, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                }
            });
        }
        public void SetBadge_1(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var toolBar = ((Android.App.Activity)MainActivity.ActivityContext).FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
                if (toolBar != null && !string.IsNullOrEmpty(value))
                {
                    var itemIndex = page.ToolbarItems.IndexOf(item);
                    if (toolBar.Menu.Size() > itemIndex && toolBar.Menu.Size() > 2)
                    {
                        var menuItem = toolBar.Menu.GetItem(itemIndex);
                        BadgeDrawable.SetBadgeText((Android.App.Activity)MainActivity.ActivityContext, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                    else if (toolBar.Menu.Size() > itemIndex)
                    {
                        // Here the small-menu branch keeps the same index, e.g. size 2 and
                        // itemIndex 1 gives menu item 1.
                        var menuItem = toolBar.Menu.GetItem(itemIndex);
                        try
                        {
                            menuItem = toolBar.Menu.GetItem(itemIndex);
                        }
                        catch (Exception ex) { }
                        BadgeDrawable.SetBadgeText((Android.App.Activity)MainActivity.ActivityContext, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                }
            });

        }
    }
}
