/*
 * Maps each ViewModelBase instance to a control whose type name is derived from the view model's
 * full name, and binds the view model as its DataContext.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using System;
using PriviLor.ViewModels;

namespace PriviLor;

public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data is null)
            return null;

        // Every "ViewModel" occurrence is replaced, so PriviLor.ViewModels.MainViewModel becomes
        // PriviLor.Views.MainView.
        var name = data.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        var type = Type.GetType(name);

        if (type != null)
        {
            var control = (Control)Activator.CreateInstance(type)!;
            control.DataContext = data;
            return control;
        }

        // An unresolved name yields a visible placeholder instead of null.
        return new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }
}
