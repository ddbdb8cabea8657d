namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Defines a Language interface.
    /// </summary>
	public interface ILanguage
	{
        /// <summary>
        /// Gets the name of the language.
        /// </summary>
        /// <value>
        /// The name of the language.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the language invariant.
        /// </summary>
        /// <value>
        /// The invariant.
        /// </value>
        string Invariant { get; }

        /// <summary>
        /// Gets the language code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        string Code { get; }

        /// <summary>
        /// Gets the string acording to Request for Comments 4646 standard.
        /// E.g. en-US (US-english), nb-NO (Norwegian Bokmaal), nn-NO (Norwegian Nynorsk), sv-SE (Swedish).
        /// </summary>
        /// <value>
        /// The RFC4646 string.
        /// </value>
        string Rfc4646String { get; }

        /// <summary>
        /// Gets the RFC4646 string wthout any dashes.
        /// </summary>
        /// <value>
        /// The rfc4646 string with no dash.
        /// </value>
        string Rfc4646StringWithNoDash { get; }
	}
}
