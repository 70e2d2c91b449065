using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace WelneTro.Theme.Helper
{
    /// <summary>
    /// A model that contains property changed notification and data error notification
    /// like WPF or Silverlight.
    /// </summary>
    public abstract class Model : INotifyPropertyChanged, IDataErrorInfo
    {
        public Model()
            : base()
        {

            // Created in the constructor so every member can use the invariant manager without a
            // null check.
            this.InvariantManager = new InvariantManager();

        }

        /// <summary>
        /// Checks the invariants.
        /// </summary>
        /// <returns>
        /// true if all invariants are valid, otherwise false
        /// </returns>
        protected bool CheckInvariants()
        {
            var isValid = this.InvariantManager.CheckAll();
            // Raises the change for Error, so bindings re-read the validation result after the
            // check.
            this.NotifyErrorsChanged(null);
            return isValid;
        }

        /// <summary>
        /// Returns the validation errors that have been encountered as an
        /// <see cref="IEnumerable"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerable"/> of errors encountered or null.</returns>
        protected virtual IEnumerable GetErrorsCore(string propertyName)
        {
            List<object> errors = new List<object>();
            // Only the manager-wide message is reported, so every property shows the same error.
            if (this.InvariantManager.Message != null)
                errors.Add(this.InvariantManager.Message);
            return errors;
        }


        /// <summary>
        /// Notifies that all <see cref="IDataErrorInfo.Error"/> information has changed because
        /// one or more properties have invalid validation.
        /// </summary>
        protected void NotifyErrorsChanged(Expression<Func<Object>> propertyExpression)
        {
            // Run this here in case the NotifyPropertyChanged statement fails, so that we always have validation.
            this.InvariantManager.ValidateAll();

            // Indirectly the Error property so that we only need one NotifyPropertyChanged statement
            // since WPF & Silverlight cannot send another callback inside the callback of this
            // function (stack overflow). Unfortunately this is required because of the DataErrorIndicator/Error
            // limitation.
            this.NotifyPropertyChanged(() => this.Error);
        }


        /// <summary>
        /// Notifies that the value for the property identified by the <paramref name="propertyExpression"/> has changed.
        /// </summary>
        /// <param name="propertyExpression">A lambda expression representing the property that has changed.</param>
        public void NotifyPropertyChanged(Expression<Func<object>> propertyExpression)
        {
            // Run this here in case the NotifyPropertyChanged statement fails, so that we always have validation.
            this.InvariantManager.ValidateAll();
            // The property name is taken from the lambda, so renames stay in sync with the
            // notification.
            this.RaisePropertyChanged(ExpressionHelper.DeriveMemberName(propertyExpression));
        }


        /// <summary>
        /// Called when an exception is thrown.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns>true if the exception was handled, otherwise false.</returns>
        protected virtual bool OnException(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        public void RaisePropertyChanged(String propertyName)
        {
            // Always trigger the property changed event.
            try
            {
                // The empty delegate set on the event keeps this from throwing on a null handler
                // when nobody has subscribed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                // Unhandled listener failures are wrapped, so callers see the listener's exception
                // as the inner exception.
                if (!this.OnException(ex))
                    throw new Exception("A property changed notification listener threw an exception.", ex);
            }
        }

        /// <summary>
        /// Validates the invariants.
        /// </summary>
        protected void ValidateInvariants()
        {
            try
            {
                this.InvariantManager.ValidateAll();
            }
            catch (Exception ex)
            {
                if (!this.OnException(ex))
                    throw;
                else
                {
                    // If we swallow the error notify again.
                    this.RaisePropertyChanged(ExpressionHelper.DeriveMemberName(() => this.Error));
                }
            }
        }

        /// <summary>
        /// Indicates the first error that has occurred.
        /// </summary>
        public string Error
        {
            get { return this.GetErrorsCore(null).OfType<String>().FirstOrDefault(); }
        }

        /// <summary>
        /// Gets the invariant manager.
        /// </summary>
        /// <value>
        /// The invariant manager.
        /// </value>
        protected InvariantManager InvariantManager { get; private set; }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The name of the property whose error message to get.</param>
        /// <returns>The error message for the property, or null if there is none.</returns>
        public string this[string columnName]
        {
            get { return this.GetErrorsCore(columnName).OfType<String>().FirstOrDefault(); }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
    }
}
