using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// Base of every bindable class of WonkyOctoCat and of LorveTec: raises PropertyChanged for the
/// properties that its subclasses store through Set.
/// </summary>
public abstract class BaseNotify : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the given property, by default the calling one.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores the value and raises PropertyChanged. With onlyIfChanged, a value equal to the
    /// field is ignored and false is returned.
    /// </summary>
    protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null, bool onlyIfChanged = true)
    {
        if (onlyIfChanged && EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
