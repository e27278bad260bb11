// Stands in for Json.NET's internal ValidationUtils, which the copied Json.NET sources call.
using System;

namespace Newtonsoft.Json.Utilities
{
  public static class ValidationUtils
  {
    public static void ArgumentNotNull( object value, string parameterName )
    {
      if( value == null )
        throw new ArgumentNullException( parameterName );
    }
  }
}
