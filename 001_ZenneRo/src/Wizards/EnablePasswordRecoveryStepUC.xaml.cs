/*
 * Runs the password recovery step, where the user picks a secret question and types an answer. The
 * question combo box has an own-question item: choosing it makes the box editable so a question
 * can be typed. When the box loses focus, the typed text becomes that item's label. Opening the
 * list shows the original label again, and picking a listed question turns editing off. On load,
 * the question text and the answer are bound to the view model with their validation rules. Answer
 * edits are also passed to the view model directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bravaza.Model;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for EnablePasswordRecoveryStepUC.xaml
    /// </summary>
    public partial class EnablePasswordRecoveryStepUC : UserControl
    {
        /// <summary>
        /// The own-question label as built, read before any typed text replaces it. It is restored
        /// when the list opens and compared against on focus loss.
        /// </summary>
        readonly string _originalOwnQuestion;

        public EnablePasswordRecoveryStepUC()
        { 
            InitializeComponent();
            Loaded += PageLoaded;

            cbSecretQuestion.SelectionChanged += CbSecretQuestionSelectionChanged;
            cbSecretQuestion.LostFocus += CbSecretQuestionLostFocus;
            cbSecretQuestion.DropDownOpened += CbSecretQuestionDropDownOpened;
            cbSecretQuestion.DropDownClosed += CbSecretQuestionDropDownClosed;
            _originalOwnQuestion = OwnQuestion.Content as string;
        }

        /// <summary>
        /// Opening the list puts back the original prompt in place of a typed question.
        /// </summary>
        private void CbSecretQuestionDropDownOpened(object sender, EventArgs e)
        {
            OwnQuestion.Content = _originalOwnQuestion;
        }

        /// <summary>
        /// The choice is held and set again after IsEditable changes, so the listed question stays
        /// selected.
        /// </summary>
        private void CbSecretQuestionDropDownClosed(object sender, EventArgs e)
        {
            if (cbSecretQuestion.SelectedItem != null && !Equals(cbSecretQuestion.SelectedItem, OwnQuestion))
            {
                var selectedItem = cbSecretQuestion.SelectedItem;
                cbSecretQuestion.IsEditable = false;
                cbSecretQuestion.SelectedItem = selectedItem;
            }
        }
        

        private void CbSecretQuestionLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only while the box is editable, that is while the own question is chosen, is its
            // text a typed question, which the own-question item then shows.
            if (cbSecretQuestion.IsEditable && !cbSecretQuestion.Text.Equals(_originalOwnQuestion))
            {
                OwnQuestion.Content = cbSecretQuestion.Text;
            }
        }

        /// <summary>
        /// An empty AddedItems, as on deselection, changes nothing. The own question opens for
        /// typing and starts with the item's current label, so earlier typed text is kept. Any
        /// other choice passes focus on.
        /// </summary>
        private void CbSecretQuestionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (Equals(e.AddedItems[0], OwnQuestion))
                {
                    cbSecretQuestion.IsEditable = true;
                    cbSecretQuestion.Text = OwnQuestion.Content as string;
                    cbSecretQuestion.Focus();
                }
                else cbSecretQuestion.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// The DataContext must be an EnablePasswordRecoveryVM, or the cast throws. That is why
        /// this runs on Loaded rather than in the constructor.
        /// </summary>
        void SetRules()
        {
            var viewModel = (EnablePasswordRecoveryVM) DataContext;
            object[] dependentObjects = {viewModel};

            cbSecretQuestion.SetBinding(ComboBox.TextProperty,
                ValidationManager.MakeBinding(viewModel, () => viewModel.SecretQuestion, dependentObjects, User.Rules[UserRule.SelectedSecretQuestionLenghtCheck]));
            tbSecretAnswer.SetBinding(TextBox.TextProperty, ValidationManager.MakeBinding(viewModel, () => viewModel.SecretAnswerPlain, dependentObjects, User.Rules[UserRule.SecretAnswerLenghtCheck]));
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            // The finally block resets the cursor even if binding or selection throws.
            try
            {
                SetRules();                
                // This selection raises SelectionChanged, which is handled above.
                NonSelectedSecretQuestion.IsSelected = true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Every edit of the answer reaches the view model's SecretAnswerChanged.
        /// </summary>
        private void SecretAnswerTextChanged(object sender, TextChangedEventArgs e)
        {
            ((EnablePasswordRecoveryVM) DataContext).SecretAnswerChanged(tbSecretAnswer.Text);
        }
    }
}
