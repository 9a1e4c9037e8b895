/*
 * Attached properties that the module's data templates use where a plain binding does not do:
 * Password binds a PasswordBox's text (PasswordBox.Password is no dependency property); Click runs
 * a command when a button is clicked and then reads the button's bound IsChecked again, so a check
 * box shows the state the command left.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Configuration.Views
{
    public static class ViewBehaviors
    {
        /// <summary>
        /// Two-way by default, so a plain XAML binding carries typed text back to the source
        /// without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(ViewBehaviors),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        /// <summary>
        /// Setting a command only hooks the button's Click event; the command itself is read again
        /// on every click.
        /// </summary>
        public static readonly DependencyProperty ClickProperty = DependencyProperty.RegisterAttached(
            "Click", typeof(ICommand), typeof(ViewBehaviors), new PropertyMetadata(null, OnClickChanged));

        public static string GetPassword(DependencyObject element)
        {
            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            element.SetValue(PasswordProperty, value);
        }

        public static ICommand GetClick(DependencyObject element)
        {
            return (ICommand)element.GetValue(ClickProperty);
        }

        public static void SetClick(DependencyObject element, ICommand value)
        {
            element.SetValue(ClickProperty, value);
        }

        static ViewBehaviors()
        {
            // A single class handler for every PasswordBox, registered when ViewBehaviors is first
            // used; it is what carries typed text into the attached property.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordBoxChanged));
        }

        static void OnPasswordChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var box = (PasswordBox)element;
            // A null from the source shows as an empty box.
            var value = (string)e.NewValue ?? string.Empty;
            // The comparison ends the round trip: setting Password raises PasswordChanged, which
            // writes the property back and would call here again with the same value.
            if (box.Password != value)
                box.Password = value;
        }

        static void OnPasswordBoxChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // Only boxes whose Password is bound are written, so unbound boxes get no value;
            // SetCurrentValue keeps the binding, where SetValue would replace it.
            if (BindingOperations.IsDataBound(box, PasswordProperty))
                box.SetCurrentValue(PasswordProperty, box.Password);
        }

        static void OnClickChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var button = (ButtonBase)element;
            // Removing before adding keeps a single handler when the command is set again, for
            // example on each rebind.
            button.Click -= OnButtonClick;
            button.Click += OnButtonClick;
        }

        static void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (ButtonBase)sender;
            var command = GetClick(button);
            var toggle = button as ToggleButton;
            // Click fires after a toggle has flipped, so it passes its new state (true, or false
            // for unchecked or null); other buttons pass their CommandParameter.
            object parameter = toggle != null ? (object)(toggle.IsChecked == true) : button.CommandParameter;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
            // Rereads IsChecked from its source, so a command that refused or reversed the change
            // leaves the box matching the source.
            var binding = BindingOperations.GetBindingExpression(button, ToggleButton.IsCheckedProperty);
            if (binding != null)
                binding.UpdateTarget();
        }
    }
}
