/*
 * Walks a WPF element and its logical-tree descendants, reading every public static
 * DependencyProperty exposed by each element's type. For each property that has a Binding, it
 * reruns that binding's validation rules against the current value. Validate resets the remembered
 * first invalid element, runs the recursive ExecuteValidationRules, and returns false once any
 * FrameworkElement with rules was found carrying errors. MarkFieldAsInvalid walks the tree the
 * same way but flags every bound property with a given message. MakeBinding builds bindings that
 * carry a rule, so this walk has rules to rerun.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZenneRo
{
    /// <summary>
    /// Provides a visitor implementation that is able to run all the validation rules against a given target including child DependencyObjects.
    /// </summary>
    public class ValidationManager
    {
        /// <summary>
        /// Holds the first FrameworkElement with rules and errors in visiting order, where a parent
        /// comes before its children. Validate resets it to null before each run, so it only
        /// reflects the latest run.
        /// </summary>
        private FrameworkElement _firstInvalidElement;

        /// <summary>
        /// Returns the <see cref="FrameworkElement"/> within the target hierarchy that is invalid.
        /// </summary>
        public FrameworkElement FirstInvalidElement
        {
            get { return _firstInvalidElement; }
        }

        #region IVisitable Members
        /// <summary>
        /// The lambda only supplies a name: () =&gt; vm.UserName gives the path "UserName". Because
        /// this overload always passes its own trigger, its Default value replaces the private
        /// overload's PropertyChanged default.
        /// </summary>
        public static Binding MakeBinding<T>(object validationTarget, Expression<Func<T>> property, object[] propertyParams, ValidationRule rule, UpdateSourceTrigger updateTrigger = UpdateSourceTrigger.Default)
        {
            return MakeBinding(validationTarget, GetPropertyNameFromExpression(property), propertyParams, rule, updateTrigger);
        }

        /// <summary>
        /// Visits the specified dep.
        /// </summary>
        /// <param name="dep">The dep.</param>
        /// <returns></returns>
        public bool Validate(DependencyObject dep)
        {
            var ret = true;

            // clear up last validation run
            _firstInvalidElement = null;

            // visit target and all child DependencyObjects and run ValidationRules
            ExecuteValidationRules(dep);

            // check if populated
            if (FirstInvalidElement != null)
                ret = false;

            return ret;
        }
        #endregion
        /// <summary>
        /// No rule is evaluated here. Every bound dependency property on the element and on each
        /// logical descendant receives the same message, not a single field.
        /// </summary>
        public void MarkFieldAsInvalid(DependencyObject element, string errorMessage)
        {
            // Static | Public | FlattenHierarchy also returns public statics from base classes, so
            // inherited registrations such as FrameworkElement's properties are found as well.
            var members = element.GetType().GetMembers(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            foreach (var member in members)
            {
                var dp = GetDependencyProperty(member, element);

                if (dp != null)
                {
                    var binding = BindingOperations.GetBinding(element, dp);

                    if (binding != null)
                    {
                        // The ExceptionValidationRule only serves as the rule that the
                        // ValidationError refers to; it never validates anything.
                        ValidationRule vr = new ExceptionValidationRule();

                        var be = BindingOperations.GetBindingExpression(element, dp);

                        if (be != null)
                        {
                            var error = new ValidationError(vr, be, errorMessage, null);
                            // The mark persists until Validation.ClearInvalid runs on this
                            // expression, which ExecuteValidationRules does for each bound
                            // property it visits.
                            Validation.MarkInvalid(be, error);
                        }
                    }
                }
            }

            // recurse to childs
            if (element is FrameworkElement || element is FrameworkContentElement)
                foreach (var c in LogicalTreeHelper.GetChildren(element))
                    if (c is DependencyObject)
                        MarkFieldAsInvalid((DependencyObject)c, errorMessage);
        }

        private static Binding MakeBinding(object validationTarget, string propertyName, object[] propertyParams, ValidationRule rule, UpdateSourceTrigger updateTrigger = UpdateSourceTrigger.PropertyChanged)
        {
            // The propertyParams fill indexed tokens in the path, for example "(0)", in the order
            // given.
            var binding = new Binding
            {
                Source = validationTarget,
                Path = new PropertyPath(propertyName, propertyParams)
            };
            binding.ValidationRules.Add(rule);
            binding.UpdateSourceTrigger = updateTrigger;
            return binding;
        }

        /// <summary>
        /// Gets the name of the property from expression.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        private static string GetPropertyNameFromExpression<T>(Expression<Func<T>> propertyExpression)
        {
            var expression = (LambdaExpression)propertyExpression;
            // With T as object, a value-type property arrives wrapped in a Convert
            // UnaryExpression, and unwrapping it yields the member access. Any other body shape
            // makes the MemberExpression cast throw InvalidCastException.
            var unaryExpression = expression.Body as UnaryExpression;

            var memberExpression = unaryExpression != null
                ? (MemberExpression)unaryExpression.Operand
                : (MemberExpression)expression.Body;

            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Gets the dependency property.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private static DependencyProperty GetDependencyProperty(MemberInfo member, DependencyObject element)
        {
            DependencyProperty res = null;

            if (member.MemberType == MemberTypes.Field)
            {
                var fi = (FieldInfo)member;
                if (typeof(DependencyProperty).IsAssignableFrom(fi.FieldType))
                {
                    // Only static members reach this point, so GetValue ignores the element and
                    // returns the shared DependencyProperty instance.
                    res = (DependencyProperty)fi.GetValue(element);
                }
            }
            else if (member.MemberType == MemberTypes.Property)
            {
                var pi = (PropertyInfo)member;
                if (typeof(DependencyProperty).IsAssignableFrom(pi.PropertyType))
                {
                    res = (DependencyProperty)pi.GetValue(element, null);
                }
            }

            return res;
        }

        private void ExecuteValidationRules(DependencyObject element)
        {
            var members = element.GetType().GetMembers(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            // handle dependency properties
            foreach (var member in members)
            {
                var dp = GetDependencyProperty(member, element);

                if (dp != null)
                {
                    var binding = BindingOperations.GetBinding(element, dp);

                    if (binding != null)
                    {
                        // remove old error, will be added subsequently should one exist
                        var be = BindingOperations.GetBindingExpression(element, dp);
                        // Clearing first resets errors left by a previous run or by
                        // MarkFieldAsInvalid, so only the rules checked below decide the new
                        // state.
                        if (be != null) Validation.ClearInvalid(be);

                        var vrs = binding.ValidationRules;
                        foreach (var vr in vrs)
                        {
                            // skip validationrule implementation of binding object self
                            if (vr.GetType() != typeof(ExceptionValidationRule))
                            {
                                // The rule receives the element's current target value, not the
                                // source value, and uses the current thread's culture.
                                ValidationResult result = vr.Validate(element.GetValue(dp), Thread.CurrentThread.CurrentCulture);

                                if (!result.IsValid)
                                {
                                    var ebe = BindingOperations.GetBindingExpression(element, dp);

                                    if (ebe != null)
                                    {
                                        // ErrorContent is copied from the rule's result so the
                                        // bound UI shows the rule's own message.
                                        var error = new ValidationError(vr, ebe) {ErrorContent = result.ErrorContent};
                                        Validation.MarkInvalid(ebe, error);
                                    }
                                }
                            }
                        }

                        // Validation.GetErrors covers the whole element and not just this
                        // property, so an error on any property can select it. The null test keeps
                        // the earliest element found, and the vrs.Count check skips bindings
                        // without rules.
                        if (vrs.Count > 0 && element is FrameworkElement && (Validation.GetErrors(element).Count > 0 && _firstInvalidElement == null))
                            _firstInvalidElement = element as FrameworkElement;
                    }
                }
            }

            // recurse to childs
            if (element is FrameworkElement || element is FrameworkContentElement)
                foreach (var c in LogicalTreeHelper.GetChildren(element))
                    if (c is DependencyObject)
                        ExecuteValidationRules((DependencyObject)c);
        }
    }
}
