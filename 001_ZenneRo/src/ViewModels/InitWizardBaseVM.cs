/*
 * Holds the state and helpers shared by the setup wizard pages that derive from it: busy and
 * validity flags, a feedback message, button captions, and the navigation methods each page
 * implements. A page computes its successor in GetNextViewModel. For work done on background
 * tasks, it moves on later through MoveAsyncToNextPage, which hands the new page to NextNavigator
 * on the GUI thread, and WizardTaskError serves as the continuation for faulted tasks. The setters
 * of IsBusy, IsValid and FeedbackText raise events only when the stored value changes. The mailbox
 * helpers read the system mailto handler from the registry and start its executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows.Input;
using System.Threading.Tasks;
using Microsoft.Win32;
using Bravaza.Model;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    public abstract class InitWizardBaseVM : BaseVM
    {
        private const string ExeExtension = ".exe";
        private const string MailToRegistryKey = @"mailto\shell\open\command";
        private string _mailtoOpenCommand;
        private bool _isBusy;

        private bool _valid = true;

        private string _feedbackText;

        protected InitWizardBaseVM()
        {
            
        }
        
        /// <summary>
        /// By default actions are enabled exactly when the page is not busy; the setter does
        /// nothing at this level.
        /// </summary>
        public virtual bool ActionsEnabled
        {
            get { return !IsBusy; }

            protected set { }
        }

        public IWizardNextPageNavigator NextNavigator { get; set; }

        public virtual bool IsBusy
        {
            get { return _isBusy; }
            protected set
            {
                if (value == _isBusy)
                {
                    return;
                }

                _isBusy = value;
                // ActionsEnabled and CanGoNext are announced again here because by default both
                // are derived from IsBusy.
                Notify(() => IsBusy);
                Notify(() => ActionsEnabled);
                Notify(() => CanGoNext);
            }
        }

        public virtual string FeedbackText
        {
            get { return _feedbackText; }

            internal set
            {
                // An empty value is ignored when the current text is also null or empty, and a
                // non-empty value is ignored when it equals the current text ignoring case.
                // Example: with Error shown, setting ERROR raises no event, while setting an empty
                // string clears it and raises FeedbackText and HasFeedback.
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(_feedbackText))
                    {
                        return;
                    }
                }
                else if (value.Equals(_feedbackText, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                _feedbackText = value;
                Notify(() => FeedbackText);
                Notify(() => HasFeedback);
            }
        }

        public bool HasFeedback
        {
            get { return !string.IsNullOrEmpty(FeedbackText); }
        }

        public virtual string WizardTitle
        {
            get { return string.Empty; }
        }

        public virtual bool ShowHeaderLogo
        {
            get { return false; }
        }

        public virtual bool CanGoBack
        {
            get { return true; }
        }

        public virtual bool ExtraButtonVisible
        {
            get { return false; }
        }

        public virtual string ExtraButtonCaption
        {
            get { return string.Empty; }
        }

        public virtual string BackButtonCaption
        {
            get { return Resources.InitializationWizardBackButton; }
        }

        public virtual string NextButtonCaption
        {
            get { return Resources.InitializationWizardNextButton; }
        }

        public virtual bool IsValid
        {
            get { return _valid; }
            protected set
            {
                if (value == _valid)
                {
                    return;
                }

                _valid = value;
                Notify(() => IsValid);
            }
        }

        public virtual bool CanGoNext
        {
            // The default chain is CanGoNext, then ActionsEnabled, then not IsBusy.
            get { return ActionsEnabled; }
        }

        // Command for the extra button (the button with an extra function, like 'Start over')
        public virtual ICommand ExtraCommand
        {
            get { return null; }
        }

        public bool HasMailtoKey
        {
            get
            {
                // The registry value is cached only once it is non-empty, so a missing key is
                // looked up again on every read. Each caught exception is logged and reported as
                // false.
                if (string.IsNullOrEmpty(_mailtoOpenCommand))
                {
                    try
                    {
                        using (var mailto = Registry.ClassesRoot.OpenSubKey(MailToRegistryKey))
                        {
                            if (mailto != null)
                            {
                                // Reads the default, unnamed value of the key, which holds the
                                // command line Windows uses to open mailto links.
                                _mailtoOpenCommand = mailto.GetValue(string.Empty) as string;
                            }
                        }
                    }
                    catch (ArgumentException argEx)
                    {
                        Log.Debug("Invalid argument to registry key", argEx);
                        return false;
                    }
                    catch (ObjectDisposedException disposedEx)
                    {
                        Log.Debug("Failure when accessing email registry key", disposedEx);
                        return false;
                    }
                    catch (System.Security.SecurityException secEx)
                    {
                        Log.Warn("Failed to get the email registry key", secEx);
                        return false;
                    }
                }

                return !string.IsNullOrEmpty(_mailtoOpenCommand);
            }
        }

        public abstract InitWizardBaseVM GetNextViewModel();

        public abstract InitWizardBaseVM GetPreviousViewModel();

        public virtual void Validate()
        {
            // default is to always be valid
        }

        protected void MoveAsyncToNextPage(InitWizardBaseVM page)
        {
            // Without a navigator there is nowhere to move, so the page stays as it is.
            if (NextNavigator == null)
            {
                return;
            }

            // One synchronous call on the GUI dispatcher clears the busy state and the cursor
            // before the navigator callback receives the new page.
            InvokeInGuiDispatcher(new GuiOperation(
                () =>
                {
                    IsBusy = false;
                    Mouse.OverrideCursor = null;
                    NextNavigator.MoveNextPageCallback(page);
                }));
        }

        // Tries to reveal a mailbox
        protected void TryShowMailbox()
        {
            // Starts only the executable part of the registry command line, with no arguments, and
            // only if that file exists. A failure of any caught type is logged as a warning and
            // otherwise ignored.
            if (HasMailtoKey)
            {
                var mailToExecutable = GetMailtoExecutable();

                if (mailToExecutable != null)
                {
                    try
                    {
                        Process.Start(mailToExecutable.FullName);
                    }
                    catch (PlatformNotSupportedException pnsEx)
                    {
                        LogMailOpenFailure(pnsEx);
                    }
                    catch (System.ComponentModel.Win32Exception win32Ex)
                    {
                        LogMailOpenFailure(win32Ex);
                    }
                    catch (ObjectDisposedException disposedEx)
                    {
                        LogMailOpenFailure(disposedEx);
                    }
                    catch (FileNotFoundException notFoundEx)
                    {
                        LogMailOpenFailure(notFoundEx);
                    }
                    catch (InvalidOperationException invalidOpEx)
                    {
                        LogMailOpenFailure(invalidOpEx);
                    }
                    catch (NotSupportedException ex)
                    {
                        LogMailOpenFailure(ex);
                    }
                }
            }
        }

        public void ClearStatus()
        {
            FeedbackText = string.Empty;
            IsValid = true;
            Notify(() => IsValid);
        }

        protected void WizardTaskError(Task task)
        {
            // Both change-password pages use this as an OnlyOnFaulted continuation. It logs the
            // first inner exception, shows the generic unknown-error text, ends the busy state and
            // leaves IsValid true.
            if (task != null && task.Exception != null)
            {
                Log.Error("LogonAction task failed with inner exception ", task.Exception.InnerException);
                FeedbackText = Resources.WizardUnknownError;
                IsValid = true;
                IsBusy = false;
                Notify(() => IsValid);
                Notify(() => IsBusy);

                // The cursor is reset through the GUI dispatcher, whichever thread this
                // continuation runs on.
                InvokeInGuiDispatcher(new GuiOperation(() => Mouse.OverrideCursor = null));
            }
        }

        private FileInfo GetMailtoExecutable()
        {
            if(!string.IsNullOrEmpty(_mailtoOpenCommand))
            {
                // Keeps the command up to and including the first .exe in any case, drops one
                // leading quote and trims. Example: the command "C:\Apps\mail.exe" -m %1 is cut
                // after .exe, and losing the opening quote leaves C:\Apps\mail.exe. At least one
                // character must come before .exe.
                var exeIndex = _mailtoOpenCommand.IndexOf(ExeExtension, StringComparison.OrdinalIgnoreCase);

                if (exeIndex > 0)
                {
                    var command = _mailtoOpenCommand.Substring(0, exeIndex + ExeExtension.Length);

                    if (!string.IsNullOrEmpty(command))
                    {
                        if (command.StartsWith("\""))
                        {
                            command = command.Substring(1);
                        }

                        var mailExecutable = new FileInfo(command.Trim());
                        // Returns null when the extracted path names no existing file, and
                        // TryShowMailbox then does nothing.
                        if (mailExecutable.Exists)
                        {
                            return mailExecutable;
                        }
                    }
                }
            }

            return null;
        }

        private void LogMailOpenFailure(Exception ex)
        {
            Log.WarnFormat("Failed to open mail program with error {0}.", ex.Message);
        }
    }
}
