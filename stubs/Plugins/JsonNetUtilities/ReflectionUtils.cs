// Stands in for Json.NET's internal ReflectionUtils, which the copied Json.NET sources call.
using System;

namespace Newtonsoft.Json.Utilities
{
  public static class ReflectionUtils
  {
    public static bool IsNullableType( Type t )
    {
      ValidationUtils.ArgumentNotNull( t, "t" );
      return t.IsGenericType && t.GetGenericTypeDefinition() == typeof( Nullable<> );
    }

    public static Type GetObjectType( object v )
    {
      return v != null ? v.GetType() : null;
    }
  }
}
