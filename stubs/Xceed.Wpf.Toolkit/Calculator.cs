// Stand-in for Xceed.Wpf.Toolkit.Calculator: a small working four-function calculator
// (digits, decimal point, + - * /, =, C); Value holds the number on the display.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public class Calculator : Control
    {
        public static readonly RoutedCommand CalculatorButtonClickCommand = new RoutedCommand("CalculatorButtonClick", typeof(Calculator));

        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText", typeof(string), typeof(Calculator), new PropertyMetadata("0"));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal?), typeof(Calculator),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private decimal? pendingValue;
        private string pendingOperation;
        private bool startNewNumber = true;

        static Calculator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Calculator), new FrameworkPropertyMetadata(typeof(Calculator)));
        }

        public Calculator()
        {
            CommandBindings.Add(new CommandBinding(CalculatorButtonClickCommand, (s, e) => Press(e.Parameter as string)));
        }

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void Press(string key)
        {
            // Only digits, ".", the four operators, "=" and "C" have any effect; any other key,
            // including null, is ignored. Xceed's calculator also has memory, back, negate,
            // square-root and percent buttons.
            switch (key)
            {
                case "C":
                    pendingValue = null;
                    pendingOperation = null;
                    Show("0", true);
                    break;
                case ".":
                    if (startNewNumber)
                        Show("0.", false);
                    else if (!DisplayText.Contains("."))
                        Show(DisplayText + ".", false);
                    break;
                case "+":
                case "-":
                case "*":
                case "/":
                    if (pendingOperation != null && !startNewNumber)
                        Calculate();
                    pendingValue = Value;
                    pendingOperation = key;
                    startNewNumber = true;
                    break;
                case "=":
                    if (pendingOperation != null)
                        Calculate();
                    pendingOperation = null;
                    break;
                default:
                    if (key != null && key.Length == 1 && char.IsDigit(key[0]))
                        Show(startNewNumber || DisplayText == "0" ? key : DisplayText + key, false);
                    break;
            }
        }

        private void Calculate()
        {
            decimal left = pendingValue ?? 0m;
            decimal right = Value ?? 0m;
            decimal result;
            try
            {
                switch (pendingOperation)
                {
                    case "+": result = left + right; break;
                    case "-": result = left - right; break;
                    case "*": result = left * right; break;
                    default: result = left / right; break;
                }
            }
            catch (ArithmeticException)
            {
                pendingValue = null;
                Show("Error", true);
                return;
            }
            Show(result.ToString("0.############################", CultureInfo.InvariantCulture), true);
        }

        private void Show(string text, bool newNumberNext)
        {
            DisplayText = text;
            decimal value;
            Value = decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : (decimal?)null;
            startNewNumber = newNumberNext;
        }
    }
}
