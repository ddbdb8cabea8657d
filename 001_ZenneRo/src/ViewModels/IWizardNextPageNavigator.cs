/*
 * Declares a single callback that receives an InitWizardBaseVM page in order to move the wizard on
 * to its next page.
 */
using System.Net.Mail;
using System.Windows;
using System.Windows.Forms;

using Bravaza.Services.Configuration;
using Bravaza.Model.Sharing;
using Bravaza.Services.Web;
using ZenneRo.Dialogs;
using ZenneRo.Helpers;
using ZenneRo.UserControls;

namespace ZenneRo.ViewModels
{
    public interface IWizardNextPageNavigator
    {
        void MoveNextPageCallback(InitWizardBaseVM page);
    }
}
