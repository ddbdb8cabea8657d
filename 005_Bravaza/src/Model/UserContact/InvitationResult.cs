/*
 * Outcome of one invitation: the invited address, the user guid and an integer fault code, all set
 * once in the constructor and read-only afterwards.
 */
namespace Bravaza.Model.UserContact
{
	public class InvitationResult
	{
		private readonly string _userGuid;
		private readonly int _faultCode;
		private readonly string _address;

		public InvitationResult(string address, string userGuid, int faultCode)
		{
			_address = address;
			_userGuid = userGuid;
			_faultCode = faultCode;
		}

		public string Address
		{
			get { return _address; }
		}

		public string UserGuid
		{
			get { return _userGuid; }
		}

		public int FaultCode
		{
			get { return _faultCode; }
		}
	}
}
