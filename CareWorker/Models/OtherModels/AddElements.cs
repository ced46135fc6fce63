/*
 * Builds Xamarin.Forms controls with fixed styling so pages can assemble forms in code. It makes
 * single labels, buttons, entries, pickers, switches, date pickers and images, plus three
 * option-group builders. Each group builder makes one horizontal row per list item (a 20x20 image,
 * then a label from addLabels) and attaches the caller's one TapGestureRecognizer to every row, so
 * one handler serves all options. The class keeps no state, and each call builds new, unattached
 * controls that the caller must place in a layout.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CareWorker.Models.OtherModels
{
    class AddElements
    {
        public AddElements()
        {
        }

        /// <summary>
        /// Only the placeholder is set; keyboard, text and all other properties keep their Entry
        /// defaults.
        /// </summary>
        public Entry addEntry(string placeHolder)
        {
            Entry entry = new Entry
            {
                Placeholder = placeHolder
                
            };
            return entry;
        }



        /// <summary>
        /// Text colour is parsed from the hex string. Size is the platform's Small named size, so
        /// it can differ between platforms. The group builders below use this method for their
        /// option text.
        /// </summary>
        public Label addLabels(string text,string color,int fontsize)
        {
            Label label = new Label
            {
                Text = text,
            };
            label.TextColor = Color.FromHex(color);
            label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
          
            label.FontFamily = "Roboto#500";
            return label;
        }

        /// <summary>
        /// Unlike addLabels, this applies fontsize directly and sets AutomationId, so UI tests can
        /// locate the label by that id.
        /// </summary>
        public Label addLabelsID(string text, string color, int fontsize, string id)
        {
            Label label = new Label
            {
                Text = text,
                AutomationId = id
            };
            label.TextColor = Color.FromHex(color);
            label.FontSize = fontsize;

            label.FontFamily = "Roboto#500";
            return label;
        }


        /// <summary>
        /// Returns a black, vertically centred label at the platform Default size, with its Text
        /// left unset.
        /// </summary>
        public Label addLabelsPastVisit()
        {
            Label label = new Label
            {
                
            };
            label.TextColor = Color.Black;
             label.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));

            label.FontFamily = "Roboto#500";
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }

        public Label addLabelsShifts(string text)
        {
            Label label = new Label
            {
                Text = text,
            };
            label.TextColor = Color.Black;
            label.FontSize = 14;
            label.FontFamily = "Roboto#500";
            return label;
        }

        public Label addLabelsSwitch(string text, string color, int fontsize)
        {
            Label label = new Label
            {
                Text = text,
            };
            label.TextColor = Color.FromHex(color);
            label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            label.FontFamily = "Roboto#500";
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }

        /// <summary>
        /// The white background and the white, zero-width border leave only the coloured text
        /// visible against a white page.
        /// </summary>
        public Button addButtons(string text, string color, int fontsize)
        {
            Button button = new Button
            {
                Text = text,
                FontSize = fontsize,
                FontFamily = "Roboto#500"
                
            };
            button.TextColor = Color.FromHex(color);

            button.BackgroundColor = Color.White;
            button.BorderWidth = 0;
            button.BorderColor = Color.White;
            
            return button;
        }

        public Picker GetPicker()
        {
            return new Picker();
        }

        /// <summary>
        /// Start alignment keeps the switch at its natural width on the leading edge instead of
        /// stretching across the row.
        /// </summary>
        public Switch addSwitch()
        {
            Switch _switch = new Switch
            {
                HorizontalOptions=LayoutOptions.Start
            };

            return _switch;
        }

        /// <summary>
        /// The format shows two-digit month, two-digit day and four-digit year, separated by
        /// hyphens.
        /// </summary>
        public DatePicker addDatePicker()
        {
            DatePicker _switch = new DatePicker
            {
                 Format= "MM-dd-yyyy",
                FontSize= 11
            };

            return _switch;
        }

        /// <summary>
        /// The string converts implicitly to an ImageSource, as a URI when it is absolute and
        /// otherwise as a file name.
        /// </summary>
        public Image imageforCapture(string source)
        {
           
            return new Image { Source = source };
        }

        public Label addLabelsAlerts(string text, string color)
        {
            Label label = new Label
            {
                Text = text,
            };
            label.TextColor = Color.FromHex(color);
            label.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            label.FontFamily = "Roboto#500";
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }

        /// <summary>
        /// Places one row per option at column 0, row i of a grid, and the grid's ClassId carries
        /// the group id. For example, three options land in rows 0, 1 and 2. Every row starts with
        /// the unchecked radio image, and nothing here swaps that image.
        /// </summary>
        public Grid createRadioGroup(List<string> list,TapGestureRecognizer radioBtn,string id)
        {
            Grid buttonGrid = new Grid()
            {

                RowSpacing = 5,
                ColumnSpacing = 5,
                ClassId = id
            };

            for (int i = 0; i < list.Count; i++)
            {
                StackLayout stackLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal
                };
                Label label = addLabels(list[i], "#000000", 10);
                // Top alignment matches the image's Start option, so a wrapped label stays level
                // with its icon.
                label.VerticalTextAlignment = TextAlignment.Start;
                Image image = new Image
                {
                    Source = "radio_unchecked.png",
                    WidthRequest = 20,
                    HeightRequest = 20,
                    VerticalOptions = LayoutOptions.Start


                };
                stackLayout.Children.Add(image);
                // The recognizer goes on the whole row rather than the image, so a tap on the
                // label also fires it.
                stackLayout.GestureRecognizers.Add(radioBtn);
                stackLayout.Children.Add(label);
                buttonGrid.Children.Add(stackLayout, 0, i);
            }
            return buttonGrid;

            
           

        }

        /// <summary>
        /// Builds the same kind of rows as createRadioGroup, but stacks them in a vertical
        /// StackLayout with 10 units below each row and uses the unchecked checkbox image. The
        /// group id sits on the outer layout.
        /// </summary>
        public StackLayout createCheckboxGroup(List<string> list, TapGestureRecognizer radioBtn, string id)
        {
            StackLayout buttonGrid = new StackLayout()
            {
                ClassId = id
            };
           

                for (int i = 0; i < list.Count; i++)
                {
                    StackLayout stackLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin=new Thickness(0,0,0,10)
                    };
                    Label label = addLabels(list[i], "#000000", 10);
                    label.VerticalTextAlignment = TextAlignment.Center;
                    Image image = new Image
                    {
                        Source = "check_box_Unchecked.png",
                        WidthRequest = 20,
                        HeightRequest = 20
                        

                    };
                stackLayout.Children.Add(image);
                    stackLayout.GestureRecognizers.Add(radioBtn);
                    stackLayout.Children.Add(label);
                    
                    buttonGrid.Children.Add(stackLayout);
                }
            
            return buttonGrid;



        }


        /// <summary>
        /// Each entry has the form "label,state". The part before the first comma becomes the label
        /// text. The checked image is chosen only when the second part is exactly "Checked", and
        /// this match is case-sensitive.
        /// </summary>
        public StackLayout createCheckboxGroupTwo(List<string> list, TapGestureRecognizer radioBtn, string id)
        {
            try
            {
                StackLayout buttonGrid = new StackLayout();
                  
                Grid grid = new Grid();
              
                int grid_row = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    // Here the group id is set on every row, not on the returned wrapper.
                    StackLayout stackLayout = new StackLayout()
                    {
                        Margin = new Thickness(15, 0, 15, 0),
                        ClassId = id,
                        Orientation = StackOrientation.Horizontal,
                    };
                    // An entry with no comma splits into a one-element array, so item1[1] throws
                    // and the catch returns null for the whole group. Any parts after the second
                    // are ignored.
                    string[] item1 = list[i].Split(',');
                    Label label = addLabels(item1[0], "#000000", 10);
                    label.VerticalTextAlignment = TextAlignment.Center;
                    string check = "";
                    if (item1[1].Equals("Checked"))
                    {
                        check = "check_box_Checked.png";
                    }
                    else
                    {
                        check = "check_box_Unchecked.png";
                    }

                    Image image = new Image
                    {
                        Source = check,
                        WidthRequest = 20,
                        HeightRequest = 20


                    };

                    stackLayout.Children.Add(image);
                    stackLayout.GestureRecognizers.Add(radioBtn);
                    stackLayout.Children.Add(label);

                    // Two equal star columns are added once, on the first item, and they split the
                    // width evenly.
                    if (grid.ColumnDefinitions.Count == 0)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    }

                    // Items pair up left and right. With four items, i=0 goes to column 0, row 0;
                    // i=1 goes to column 1, row 0, and grid_row becomes 1; i=2 goes to (0,1); i=3
                    // goes to (1,1). A 50-unit row definition is added only when a right cell is
                    // filled, so a final unpaired item gets no explicit row height.
                    if (i % 2 == 0)
                    {
                        grid.Children.Add(stackLayout, 0, grid_row);
                    }
                    else if (i % 2 == 1)
                    {
                        grid.RowDefinitions.Add(new RowDefinition()
                        { Height = new GridLength(50) });
                        grid.Children.Add(stackLayout, 1, grid_row);

                        grid_row++;

                    }
                    
                    

                }
                buttonGrid.Children.Add(grid);
                    return buttonGrid;

            }
            catch(Exception)
            {
                // Any exception, including a null list or an entry without a comma, discards the
                // partly built group, and the caller receives null.
                return null;
            }
            

        }
    }
}
