/*
 * Makes a DelegateCommand raise CanExecuteChanged whenever the given object reports a change to
 * one of the property names registered through AddProperty or Properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velledex.DeviceScreens.Common
{
    public class PropertyChangedDelegateCommand : DelegateCommand
    {
        public PropertyChangedDelegateCommand(INotifyPropertyChanged npc, Action<object> executeAction, Func<object, bool> canExecuteAction) : base(executeAction, canExecuteAction)
        {
            Properties = new List<string>();

            // A null npc throws here; the handler reads Properties on each notification, so
            // replacing the list takes effect, and the break raises at most once per notification
            // even for duplicate names.
            npc.PropertyChanged += (o, e) =>
                                   {
                                       foreach (var p in Properties)
                                       {
                                           if (String.Compare(p, e.PropertyName, StringComparison.Ordinal) == 0)
                                           {
                                               RaiseCanExecuteChanged();
                                               break;
                                           }
                                       }
                                   };
        }

        public List<string> Properties { get; set; }

        public void AddProperty(string propName)
        {
            Properties.Add(propName);
        }
    }
}
