using System;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Exception thrown if a property is not present in a configuration.
  /// </summary>
  public class NoSuchElementException : ApplicationException
  {
    public NoSuchElementException()
    {
    }

    public NoSuchElementException(String message)
        : base(message)
    {
    }
  }
}
