/*
 * Provides a bindable base that raises change notifications from a property lambda, and a flyout
 * menu entry built on it. The entry's Title, LastSyncCheck, HasLastSyncCheck and FixMargin notify
 * bound views on every set. Its other properties are plain auto-properties that raise nothing.
 */
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace CardScanner.Models.Entities.Flyout
{
    public class ExtendedBindableObject : BindableObject
    {
        /// <summary>
        /// Called as RaisePropertyChanged(() =&gt; Title). The lambda is never run, only read for
        /// the member name, so renaming a property keeps its notification in step.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }
        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression memberExpression;

            var lambdaExpression = (LambdaExpression)expression;
            // A body wrapped in a conversion, such as a value-type property passed where T is
            // object, arrives as a UnaryExpression around the member access. Any other body shape,
            // such as a method call, throws InvalidCastException.
            if (lambdaExpression.Body is UnaryExpression)
            {
                memberExpression = (MemberExpression)((UnaryExpression)lambdaExpression.Body).Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambdaExpression.Body;
            }
            return memberExpression.Member;
        }
    }
    public class HRFlyoutPageFlyoutMenuItem : ExtendedBindableObject
    {
        private string _title;
        private string _lastSyncCheck;
        private bool _hasLastSyncCheck;
        private Microsoft.Maui.Thickness _fixMargin;

        public HRFlyoutPageFlyoutMenuItem()
        {
            // Defaults the navigation target to this type until a caller sets another.
            TargetType = typeof(HRFlyoutPageFlyoutMenuItem);
        }
        public int Id { get; set; }
        public int OrderNum { get; set; }
        public Type TargetType { get; set; }
        public string IconSource { get; set; }
        public bool IsSeparator { get; set; }

        public string Title
        {
            get => _title;
            set
            {
                // These setters notify even when the new value equals the old one.
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string LastSyncCheck
        {
            get => _lastSyncCheck;
            set
            {
                _lastSyncCheck = value;
                RaisePropertyChanged(() => LastSyncCheck);
            }
        }

        public bool HasLastSyncCheck
        {
            get => _hasLastSyncCheck;
            set
            {
                _hasLastSyncCheck = value;
                RaisePropertyChanged(() => HasLastSyncCheck);
            }
        }
        public Microsoft.Maui.Thickness FixMargin
        {
            get => _fixMargin;
            set
            {
                _fixMargin = value;
                RaisePropertyChanged(() => FixMargin);
            }
        }
    }
}
