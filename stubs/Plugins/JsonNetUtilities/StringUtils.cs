// Stands in for Json.NET's internal StringUtils, which the copied Json.NET sources call.
using System;

namespace Newtonsoft.Json.Utilities
{
  public static class StringUtils
  {
    public static string FormatWith( this string format, IFormatProvider provider, params object[] args )
    {
      ValidationUtils.ArgumentNotNull( format, "format" );
      return string.Format( provider, format, args );
    }
  }
}
