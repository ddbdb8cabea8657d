using System;
using System.Runtime.Serialization;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Exception thrown when a type cannot be converted to the requested one for a certain property.
  /// </summary>
  [Serializable]
  public class ConversionException : ApplicationException
  {
    public ConversionException()
    {
    }

    public ConversionException(String message)
        : base(message)
    {
    }

    public ConversionException(Exception exception)
      : base("Conversion error", exception)
    {
    }

    protected ConversionException(SerializationInfo serializationInfo, StreamingContext streamingContext):base(serializationInfo, streamingContext)
    {    
    }
  }
}
