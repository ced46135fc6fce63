// Stands in for FormsPinView.Core.PinView: a PIN pad view. A text screen types digits with
// EnterPin / EnterDigit; when PinLength digits are in, Validator is asked, Success is raised if it
// accepts them, and the entered digits are cleared either way.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FormsPinView.Core
{
    public class PinView : View
    {
        public static readonly BindableProperty PinLengthProperty =
            BindableProperty.Create(nameof(PinLength), typeof(int), typeof(PinView), 4);
        public static readonly BindableProperty ValidatorProperty =
            BindableProperty.Create(nameof(Validator), typeof(Func<IList<char>, bool>), typeof(PinView), null);

        readonly List<char> entered = new List<char>();

        public int PinLength
        {
            get => (int)GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        public Func<IList<char>, bool> Validator
        {
            get => (Func<IList<char>, bool>)GetValue(ValidatorProperty);
            set => SetValue(ValidatorProperty, value);
        }

        public event EventHandler Success;
        public event EventHandler Error;

        /// <summary>How many digits are entered so far (the filled circles).</summary>
        public int EnteredCount => entered.Count;

        /// <summary>Types the digits one by one; returns true if a full PIN was accepted (Success raised).</summary>
        public bool EnterPin(string digits)
        {
            bool accepted = false;
            foreach (var c in digits ?? "")
                if (char.IsDigit(c))
                    accepted |= EnterDigit(c);
            return accepted;
        }

        public bool EnterDigit(char digit)
        {
            if (!char.IsDigit(digit))
                return false;
            entered.Add(digit);
            OnPropertyChanged(nameof(EnteredCount));
            if (entered.Count < PinLength)
                return false;

            var pin = new List<char>(entered);
            entered.Clear();
            OnPropertyChanged(nameof(EnteredCount));
            bool valid = Validator?.Invoke(pin) ?? false;
            if (valid)
                Success?.Invoke(this, EventArgs.Empty);
            else
                Error?.Invoke(this, EventArgs.Empty);
            return valid;
        }
    }
}
