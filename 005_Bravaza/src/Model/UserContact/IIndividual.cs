using Bravaza.Common;

namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Individual, specified by globally unique identifer. 
    /// Has a name e.g. "John Doe".
    /// </summary>
	public interface IIndividual
	{
		/// <summary>
		/// BravazaGuid is the identity key; Name is display text only.
		/// </summary>
		BravazaGuid Guid { get; }
		string Name { get; }
	}
}
