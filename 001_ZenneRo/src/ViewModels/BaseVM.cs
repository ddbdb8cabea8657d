namespace ZenneRo.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Security;
	using System.ServiceModel;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Threading;

	using ZenneRo.Dialogs;
	using ZenneRo.Properties;

	using log4net;
	using log4net.Appender;
	using log4net.Repository;

	using Bravaza.Common;
	using Bravaza.Model;
	using Bravaza.Model.Exceptions;
	using Bravaza.Providers;
	using Bravaza.Services;

	/// <summary>
	/// Base for all view models. Identity is a guid made per instance, so Equals and GetHashCode
	/// compare guids, not contents.
	/// </summary>
	public abstract class BaseVM : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Captured once. Notify and InvokeInGuiDispatcher compare the calling thread's dispatcher
        /// with this one to decide whether to marshal to the GUI thread.
        /// </summary>
        public static readonly Dispatcher GuiDispatcher = App.GuiDispatcher;

        private readonly BravazaGuid _guid;

        private ILog _logger;

        private bool _isRenameMode;

        protected BaseVM()
        {
            // Each new instance gets its own guid, so two instances are equal only when one was
            // cloned from the other.
            _guid = GuidFactory.CreateNewGuid();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual BravazaGuid Guid
        {
            get { return _guid; }
        }

        public bool IsRenameMode
        {
            get { return _isRenameMode; }
            set
            {
                _isRenameMode = value;
                Notify(() => IsRenameMode);
            }
        }

        public virtual string Name { get; set; }

        public virtual string BigIconPath
        {
            get { return string.Empty; }
        }

        public virtual string SmallIconPath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be deleted.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by clients being deleted.
        /// </value>
        public virtual bool CanDeleteGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the parent of model can be 'navigated' to.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by model with a parent.
        /// </value>
        public virtual bool CanNavigateUp
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be opened.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models to true if that
        /// model can be opened.
        /// </value>
        public virtual bool CanOpen
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be deleted.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models to true if that
        /// model can be deleted.
        /// </value>
        public virtual bool CanDelete
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance supports add.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models to true if other
        /// models can be added to that model.
        /// </value>
        public virtual bool CanAdd
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can delete contact.
        /// </summary>
        /// <value>
        /// By default the value returned is false.
        /// </value>
        public virtual bool CanDeleteContact
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be copied.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models being able to be copied.
        /// </value>
        public virtual bool CanCopy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be cut.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models being able to be cut.
        /// </value>
        public virtual bool CanCut
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be pasted.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by clipboard when one is able to paste.
        /// </value>
        public virtual bool CanPaste
        {
            get { return false; }
        }

        public virtual bool CanRefresh
        {
            get { return false; }
        }

        public virtual bool CanRename
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be shared.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by models being able to be shared.
        /// </value>
        public virtual bool CanShare
        {
            get { return false; }
        }

        public virtual bool CanEditShare
        {
            get { return false; }
        }

        public virtual bool CanLeaveShare
        {
            get { return false; }
        }

        public virtual bool CanShareOnline
        {
            get { return false; }
        }

        public virtual bool CanEditOnlineShare
        {
            get { return false; }
        }

        public virtual bool CanExport
        {
            get { return false; }
        }

        public virtual bool CanImport
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance support add folders.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by folder group to make it
        /// possible to add subfolders. 
        /// </value>
        public virtual bool CanAddFolder
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance supports adding contacts.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by contacts to make it
        /// obvious that it is not possible to add contacts to a contact. 
        /// </value>
        public virtual bool CanAddContact
        {
            get { return false; }
        }

        public virtual bool CanCreateContact
        {
            get { return true; }
        }

        public virtual bool CanRemoveContact
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can add a group.
        /// </summary>
        /// <value>
        /// By default the value returned is false, but overriden by group root to make it
        /// possible to add folder groups. 
        /// </value>
        public virtual bool CanAddGroup
        {
            get { return false; }
        }

        public bool CanCreateGroup
        {
            get { return true; }
        }

        public virtual bool CanRestore
        {
            get { return false; }
        }

        public virtual string ToolTipText
        {
            get { return Name; }
        }

        public virtual bool CanAddComment
        {
            get { return false; }
        }

        public virtual bool CanRespond
        {
            get { return false; }
        }

        public virtual bool CanEdit
        {
            get { return false; }
        }

        protected ILog Log
        {
            // Created lazily and named after the runtime type, so each subclass logs under its own
            // name.
            get { return _logger ?? (_logger = LogManager.GetLogger(GetType())); }
        }

        /// <summary>
        /// True when no character of the name is in Path.GetInvalidFileNameChars; for example "a?b"
        /// is rejected. An empty name returns true, and a null name throws in the foreach.
        /// </summary>
        public static bool IsNameValid(string name)
        {
            var result = true;
            foreach (var ch in name)
            {
                // Result is overwritten on each pass, so the break is what makes the first invalid
                // character decide the outcome.
                result = Path.GetInvalidFileNameChars().All(invalidCh => invalidCh != ch);

                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        public virtual void AddEventListeners()
        {
            // default is to do nothing
        }

        /// <summary>
        /// Takes the property as a lambda, as in Notify(() =&gt; IsBusy), so renaming a property
        /// also renames the notification.
        /// </summary>
        public void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            Notify(GetPropertyNameFromExpression(propertyExpression));
        }

        /// <summary>
        /// MemberwiseClone is shallow. It copies the guid, so the clone Equals the original, and it
        /// also copies the PropertyChanged handler list.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is BaseVM && ((BaseVM)obj).Guid == Guid;
        }

        public override int GetHashCode()
        {
            // -1 keeps the hash defined if an override of Guid returns null.
            return Guid == null ? -1 : Guid.GetHashCode();
        }

        internal virtual void DisposeVM()
        {
            // nothing to do here
        }

        /// <summary>
        /// With no subscribers nothing is raised. Otherwise handlers always run on the GUI thread.
        /// </summary>
        protected void Notify(string propertyName)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            var dispatcher = Dispatcher.CurrentDispatcher;

            if (dispatcher != GuiDispatcher)
            {
                // Posted with BeginInvoke, so the caller does not wait. Handlers may run after
                // later code on this thread has already changed more state.
                GuiDispatcher.BeginInvoke(DispatcherPriority.Normal, PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only buffering appenders hold pending events; all other appenders are skipped.
        /// </summary>
        protected void FlushLogBuffers()
        {
            var repo = LogManager.GetRepository();

            foreach (var appender in repo.GetAppenders())
            {
                var buffered = appender as BufferingAppenderSkeleton;

                if (buffered != null)
                {
                    buffered.Flush();
                }
            }
        }

        protected void ClearMouseOverrideCursor()
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Always synchronous: from another thread it blocks until the GUI thread has run the
        /// delegate. It returns the delegate's result, which is null for a GuiOperation.
        /// </summary>
        protected object InvokeInGuiDispatcher(Delegate guiInvoke)
        {
            return Dispatcher.CurrentDispatcher != GuiDispatcher
                       ? GuiDispatcher.Invoke(DispatcherPriority.Normal, guiInvoke)
                       : Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, guiInvoke);
        }

        /// <summary>
        /// Accepts a plain member access, or a member access wrapped in a conversion. Any other
        /// lambda body throws InvalidCastException.
        /// </summary>
        private static string GetPropertyNameFromExpression<T>(Expression<Func<T>> propertyExpression)
        {
            var lambda = (LambdaExpression)propertyExpression;
            var operand = lambda.Body as UnaryExpression;
            var memberExpression = (operand != null ? (MemberExpression)operand.Operand : (MemberExpression)lambda.Body);
            return memberExpression.Member.Name;
        }

        protected delegate ExceptionDataContext CreateExceptionDataCtx();

        /// <summary>
        /// Parameterless void delegate, so lambdas can be handed to Dispatcher.Invoke as a
        /// Delegate.
        /// </summary>
        protected delegate void GuiOperation();
    }
}
