/*
 * Shows a participant's name and a role label marking only the owner.
 */
using Bravaza.Model;
using Bravaza.Model.UserContact;
 
namespace ZenneRo.ViewModels
{
  public class ParticipantVM
  {
    private readonly IParticipant _participant;

    public ParticipantVM(IParticipant participant)
    {
      _participant = participant;
    }

    public string Participant
    {
      // The participant's user must implement IIndividual, otherwise the cast throws.
      get { return ((IIndividual)_participant.User).Name; }
    }

    public string Role
    {
      get
      {
        if (_participant.Role != Bravaza.Model.UserContact.Role.Owner)
          return "";

        return "(owner)";
      }
    }
  }
}
