// Stand-in for Altium's Altium.Controls.Wpf assembly: the members that the plug-in calls, done plainly on WPF.
// Grid stands for Altium's DevExpress grid and shows its columns in a WPF DataGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

namespace Altium.Controls.Wpf
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            UnconditionalSet(ref field, value, propertyName);
            return true;
        }

        protected void UnconditionalSet<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected bool SetAndNotifyChangedProperties<T>(ref T field, T value, params string[] propertyNames)
        {
            if (!Set(ref field, value, propertyNames.FirstOrDefault()))
                return false;

            foreach (var propertyName in propertyNames.Skip(1))
                OnPropertyChanged(propertyName);
            return true;
        }

        protected void SetAndRun<T>(ref T field, T value, Action action, [CallerMemberName] string propertyName = null)
        {
            if (Set(ref field, value, propertyName))
                action();
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute?.Invoke((T)parameter) ?? true;

        public void Execute(object parameter) => execute((T)parameter);
    }

    public class Window : System.Windows.Window
    {
    }

    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    public class CheckBox : System.Windows.Controls.CheckBox
    {
    }

    public class Grid : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(Grid),
            new PropertyMetadata((d, e) => ((Grid)d).dataGrid.ItemsSource = (IEnumerable)e.NewValue));

        private readonly DataGrid dataGrid = new DataGrid { CanUserAddRows = false, CanUserDeleteRows = false };

        public Grid()
        {
            Content = dataGrid;
            dataGrid.AutoGeneratingColumn += (sender, e) =>
            {
                var column = Columns.FirstOrDefault(c => c.FieldName == e.PropertyName);
                e.Cancel = column == null;
                if (column == null)
                    return;

                e.Column.Header = column.Header;
                e.Column.DisplayIndex = Columns.IndexOf(column);
                if (e.Column is DataGridTextColumn textColumn)
                {
                    textColumn.IsReadOnly = true;
                    textColumn.Binding = new Binding(e.PropertyName) { Converter = new DisplayTextConverter(this, column) };
                }
            };
        }

        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private class DisplayTextConverter : IValueConverter
        {
            private readonly Grid grid;
            private readonly GridColumn column;

            public DisplayTextConverter(Grid grid, GridColumn column)
            {
                this.grid = grid;
                this.column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var args = new CustomColumnDisplayTextEventArgs(column, value);
                grid.CustomColumnDisplayText?.Invoke(grid, args);
                return args.DisplayText;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
