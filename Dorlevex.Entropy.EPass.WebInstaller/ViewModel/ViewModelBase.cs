/*
 * Provides property-change notification, dependent-property propagation and per-property
 * validation for view models. Every notification passes through an internal handler subscribed in
 * the constructor. That handler first re-raises the registered dependents of the changed property,
 * then revalidates it and raises a change for Error. Dependencies are registered per concrete type
 * in a static map shared by all instances, while validation messages are cached per instance.
 * Derived classes supply rules by overriding ValidateProperty and can call ValidateAllProperties
 * to refresh every property at once.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using SolmeTix.Validation;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Utils;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    /// <summary>
    /// Базовый класс для всех ViewModel'ей
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Keyed by concrete type, then by source property name, giving the names to re-raise.
        /// Being static, it is shared by all instances of a type.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, List<string>>> Dependencies =
            new Dictionary<Type, Dictionary<string, List<string>>>();

        /// <summary>
        /// Cached message per property name. An empty string means the property is valid.
        /// </summary>
        private readonly Dictionary<string, string> _propertiesErrors = new Dictionary<string, string>();

        private Type _type;

        protected ViewModelBase()
        {
            _type = GetType();
            // Subscribed in the base constructor, so it runs before handlers attached later.
            // Dependent and Error notifications are therefore raised before outside subscribers
            // see the original change.
            PropertyChanged += PropertyChangedEventHandler;
        }

        /// <summary>
        /// Возвращает или задает значение отображаемого имени объекта.
        /// </summary>
        public virtual string DisplayName { get; set; }

        /// <summary>
        /// Each dependent notification passes back through the same handler, so registrations must
        /// not form a cycle.
        /// </summary>
        protected void RegisterDependentProperty(string source, string dependent)
        {
            RegisterDependentProperty(_type, source, dependent);
        }

        private void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            NotifyDependentPropertyChanged(e.PropertyName);
            ValidateChangedProperty(e.PropertyName);
        }

        private void ValidateChangedProperty(string propertyName)
        {
            // Skipping Error stops the Error notification below from validating and re-raising
            // itself without end.
            if (propertyName == Type<ViewModelBase>.GetProperty(vm => vm.Error).Name)
            {
                return;
            }

            GetPropertyValidationResult(propertyName);
            OnPropertyChanged(Type<ViewModelBase>.GetProperty(vm => vm.Error).Name);
        }

        private void NotifyDependentPropertyChanged(string propertyName)
        {
            Dictionary<string, List<string>> deps;
            if (!Dependencies.TryGetValue(_type, out deps))
            {
                return;
            }

            List<string> dependent;
            if (!deps.TryGetValue(propertyName, out dependent))
            {
                return;
            }

            // Each dependent is raised as its own change, which in turn validates it and notifies
            // its own dependents.
            dependent.ForEach(OnPropertyChanged);
        }

        private static void RegisterDependentProperty(Type type, string source, string dependent)
        {
            Dictionary<string, List<string>> deps;
            if (!Dependencies.TryGetValue(type, out deps))
            {
                deps = new Dictionary<string, List<string>>();
                Dependencies.Add(type, deps);
            }

            List<string> dependentList;
            if (!deps.TryGetValue(source, out dependentList))
            {
                dependentList = new List<string>();
                deps.Add(source, dependentList);
            }

            // A duplicate registration is ignored, so a dependent is raised once per change of its
            // source.
            if (!dependentList.Contains(dependent))
            {
                dependentList.Add(dependent);
            }
        }
        #region VerifyPropertyName

        /// <summary>
        /// Проверяет, что данное имя свойства соответствует свойству в этом объекте.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // The method is marked Conditional("DEBUG"), so calls to it are removed in other
            // builds.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                // The base value is false, so the message is only thrown when a derived class
                // overrides this to return true.
                if (ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение, позволяющее процессу вызвать исключение, когда при вызове VerifyPropertyName обнаружено, что заданное свойство недоступно.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Возникает при изменении какого-либо свойства.
        /// </summary>
        /// <param name="propertyName">Измененное свойство.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call is not invoked through null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Освобождает все используемые объектом ресурсы.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Освобождает все используемые объектом ресурсы.
        /// Метод вызывается при выполнении требований контракта <see cref="IDisposable.Dispose"/>.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion

        #region IDataErrorInfo

        public string this[string columnName]
        {
            get
            {
                // Revalidates on every read, so the binding always gets a fresh result rather than
                // the cached one.
                GetPropertyValidationResult(columnName);
                return _propertiesErrors.FindOrDefault(columnName);
            }
        }

        /// <summary>
        /// Joins the non-empty cached messages with ";" and a line break. For example, "A" and "B"
        /// give "A;", a newline, then "B".
        /// </summary>
        public string Error
        {
            get
            {
                var builder = new System.Text.StringBuilder();
                foreach (var pair in _propertiesErrors)
                {
                    string errorText = pair.Value;
                    if (string.IsNullOrEmpty(errorText))
                    {
                        continue;
                    }
                    if (builder.Length > 0)
                    {
                        builder.AppendLine(";");
                    }
                    builder.Append(errorText);
                }

                return builder.ToString();
            }
        }

        protected virtual IValidationResult ValidateProperty(string propertyName)
        {
            // With this base rule, every property is reported as valid.
            return ValidationResult.Valid;
        }

        private void GetPropertyValidationResult(string propertyName)
        {
            var result = ValidateProperty(propertyName);
            // A result that is not an exception clears any earlier message for the property.
            if (!result.IsException())
            {
                _propertiesErrors.SetOrAdd(propertyName, string.Empty);
                return;
            }

            var builder = new System.Text.StringBuilder();

            foreach (var error in result.Errors)
            {
                // Only errors at the Exception level are kept, joined in the same way as Error.
                if (error.ErrorLevel != ErrorLevel.Exception)
                {
                    continue;
                }
                if (builder.Length > 0)
                {
                    builder.AppendLine(";");
                }
                builder.Append(error.ErrorText);
            }

            _propertiesErrors.SetOrAdd(propertyName, builder.ToString());
        }

        protected void ValidateAllProperties()
        {
            // Validates every property TypeDescriptor reports, then raises a single Error
            // notification instead of one per property.
            PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor descriptor in propertyDescriptors)
            {
                GetPropertyValidationResult(descriptor.Name);
            }
            OnPropertyChanged(Type<ViewModelBase>.GetProperty(vm => vm.Error).Name);
        }
        #endregion
    }
}
