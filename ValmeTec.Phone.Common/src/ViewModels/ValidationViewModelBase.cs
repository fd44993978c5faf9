/*
 * Tracks validation messages per property name for data-binding error display. AddError and
 * RemoveError keep a map of property name to message list and raise ErrorsChanged only when the
 * map actually changes.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Platform.Instrumentation;

    public abstract class ValidationViewModelBase : PanelBase, INotifyDataErrorInfo
    {
        #region INotifyDataErrorInfo Members

        public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns null rather than an empty list for a property without errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (!errors.ContainsKey(propertyName))
            {
                return null;
            }
            return errors[propertyName];
        }

        public bool HasErrors
        {
            get
            {
                return errors.Count > 0;
            }
        }

        #endregion

        protected ValidationViewModelBase()
            : base(true)
        {
        }

        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        public void AddError(string error, string propertyName)
        {
            if (!errors.ContainsKey(propertyName))
            {
                errors[propertyName] = new List<string>();
            }

            // Adding the same message twice does nothing and raises no event.
            if (!errors[propertyName].Contains(error))
            {
                errors[propertyName].Add(error);
                RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// With no name given, CallerMemberName supplies the calling member's name, so a property
        /// setter clears its own errors. A list that becomes empty is dropped, which keeps
        /// HasErrors counting only properties that still have errors.
        /// </summary>
        public void RemoveError(string error, [CallerMemberName] string propertyName = null)
        {
            if (errors.ContainsKey(propertyName) &&
                errors[propertyName].Contains(error))
            {
                errors[propertyName].Remove(error);
                if (errors[propertyName].Count == 0) errors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }
}
