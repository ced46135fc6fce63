/*
 * Loads the phone's contacts through a dependency service, sorts them by given name and builds one
 * row per contact in contactsView, each with an invite button. Tapping invite opens an overlay
 * that lists that contact's phone numbers as toggle buttons. Picking one stores the number, with
 * separators removed, in the static selectedContact. Send copies it to
 * Profile_Complete.contactNumber and closes the page, and cancel hides the overlay and clears it.
 * The click handler finds the contact by row position, so rows and allContacts must stay in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CareWorker.Models.OtherModels;
using Segment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InviteContacts : ContentPage
    {
        /// <summary>
        /// Static, so the chosen number outlives this page instance. It is cleared on cancel or
        /// deselect, but not when a new page is built.
        /// </summary>
        public static string selectedContact = "";
        /// <summary>
        /// Index i here must match the i-th row added to contactsView.
        /// </summary>
        List<ContactModel> allContacts = new List<ContactModel>();

        public InviteContacts()
        {
            InitializeComponent();
            GetAllContacts();
        }

        /// <summary>
        /// async void, so any failure is caught here: the loader is hidden and any rows already
        /// built stay on screen.
        /// </summary>
        async void GetAllContacts()
        {
            loadingInvite.IsVisible = true;
            try
            {
                // Waits a fixed two seconds before asking the device for contacts.
                await System.Threading.Tasks.Task.Delay(2000);
                var deviceContacts = await DependencyService.Get<CareWorker.Interfaces.ISelectContacts>().GetMobileContacts();
                allContacts = deviceContacts;
                // The sorted list replaces the unsorted one before any rows are built. OrderBy is
                // stable, so contacts with equal given names keep their device order.
                allContacts = deviceContacts.OrderBy(abc => abc.GivenName).ToList();

                int count = 0;
                foreach (ContactModel abc in allContacts)
                {
                    StackLayout stack = new StackLayout();
                    // Each contact gets one auto-height row, and its stack goes in column 0 at row
                    // count.
                    contactsView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    contactsView.Children.Add(stack, 0, count);
                    count++;

                    Grid grid = new Grid
                    {
                        Padding = 10,
                        HorizontalOptions = LayoutOptions.Fill
                    };
                    // A 2:1 star split gives the name two thirds of the width and the button one
                    // third.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // The names are joined with a space, so a missing family name leaves a
                    // trailing space.
                    var label = new Label { Text = abc.GivenName + " " + abc.FamilyName, FontSize = 18 };

                    label.TextColor = Color.FromHex("#393f4d");
                    label.VerticalOptions = LayoutOptions.Center;
                    label.FontAttributes = FontAttributes.Bold;

                    Button btnInvite = new Button
                    {
                        CornerRadius = 20,
                        Text = CareWorker.Resources.AppResources.btn_Invite,
                        BackgroundColor = Color.FromHex("#393f4d"),
                        TextColor = Color.White,
                        WidthRequest = 100,
                        HorizontalOptions = LayoutOptions.End
                    };
                    btnInvite.Clicked += Btn_Invite_Clicked;

                    grid.Children.Add(label, 0, 0);
                    grid.Children.Add(btnInvite, 1, 0);

                    BoxView bv = new BoxView
                    {
                        Color = Color.FromHex("#393f4d"),
                        HeightRequest = 0.5
                    };
                    // The grid is added first and the separator second. The grid's parent is
                    // therefore this stack, which the invite handler walks up to.
                    stack.Children.Add(grid);
                    stack.Children.Add(bv);
                }
                loadingInvite.IsVisible = false;
            }
            catch (Exception)
            {
                loadingInvite.IsVisible = false;
            }
        }

        void Btn_Invite_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                var grid = (Grid)((Button)sender).Parent;
                var label = (Label)grid.Children[0];
                nameLabel.Text = label.Text;

                var stack = (StackLayout)grid.Parent;

                // The stack's position among contactsView's children is used as the contact index.
                // This holds only while contactsView contains nothing but these stacks, in build
                // order.
                var selctedIndex = contactsView.Children.IndexOf(stack);

                var contactObj = allContacts[selctedIndex];
                int x = 0;
                // Removes the number buttons of the previously opened contact.
                gridContacts.Children.Clear();

                foreach (var abc in contactObj.PhoneNumbers)
                {
                    // The number list is made visible only when the contact has at least one
                    // number.
                    gridContacts.IsVisible = true;
                    Button btn_number = new Button
                    {
                        Text = abc + "",
                        BorderColor = Color.FromHex("#393f4d"),
                        TextColor = Color.FromHex("#393f4d"),
                        BackgroundColor = Color.White,
                        BorderWidth = 1,
                        ClassId = "unselected"
                    };
                    btn_number.Clicked += Btn_Clicked;
                    // Each number gets its own row in column 0, from top to bottom.
                    gridContacts.Children.Add(btn_number, 0, x);
                    x++;
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception", ex.StackTrace },
                    { "Exception Message", ex.Message },
                    { "Exception Class", "InviteContacts" },
                    { "Function", "GetAllContacts" }
                });
            }
        }

        async void Handle_SendInviteClicked(object sender, System.EventArgs e)
        {
            try
            {
                // Passes the selection through a static field, then pops this page. The value may
                // be empty if nothing was chosen.
                Profile_Complete.contactNumber = selectedContact;
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception", ex.StackTrace },
                    { "Exception Message", ex.Message },
                    { "Exception Class", "InviteContacts" },
                    { "Function", "Handle_SendInviteClicked" }
                });
            }
        }

        void Handle_CancelInviteClicked(object sender, System.EventArgs e)
        {
            try
            {
                overlay.IsVisible = false;
                // Clearing it means a later send cannot reuse a number picked before cancelling.
                selectedContact = "";
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "InviteContacts" }
                });
            }
        }

        void Btn_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                // ClassId works as the selection flag, holding either "selected" or "unselected".
                if (btn.ClassId.Equals("unselected"))
                {
                    btn.ClassId = "selected";
                    btn.BackgroundColor = Color.FromHex("#393f4d");
                    btn.TextColor = Color.White;
                    // Only dashes, parentheses and spaces are removed, so "(555) 123-4567" becomes
                    // "5551234567". Other characters, such as a leading plus, are kept.
                    selectedContact = btn.Text.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");

                    // Resets every other number button, so at most one number is selected at a
                    // time.
                    for (int x = 0; x < gridContacts.Children.Count; x++)
                    {
                        if (x != gridContacts.Children.IndexOf(btn))
                        {
                            var selectedbtn = (Button)gridContacts.Children[x];
                            selectedbtn.ClassId = "unselected";
                            selectedbtn.BackgroundColor = Color.White;
                            selectedbtn.TextColor = Color.FromHex("#393f4d");
                        }
                    }
                }
                else
                {
                    // Tapping the selected number again deselects it and clears the stored number.
                    btn.ClassId = "unselected";
                    btn.BackgroundColor = Color.White;
                    btn.TextColor = Color.FromHex("#393f4d");
                    selectedContact = "";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "InviteContacts" }
                });
            }
        }
    }
}
