using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Writes a Unity Vector4 to JSON as an object whose properties come in the order w, x, y, z, so
/// (1, 2, 3, 4) becomes {"w":4,"x":1,"y":2,"z":3}. CanRead is false, so the serializer does not use
/// this converter when reading, and ReadJson only throws.
/// </summary>
public class Vector4Converter : JsonConverter
{
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
    {
        Vector4 vec = (Vector4)value;
        writer.WriteStartObject();

        writer.WritePropertyName( "w" );
        writer.WriteValue( vec.w );
        
        writer.WritePropertyName( "x" );
        writer.WriteValue( vec.x );
        
        writer.WritePropertyName( "y" );
        writer.WriteValue( vec.y );

        writer.WritePropertyName( "z" );
        writer.WriteValue( vec.z );

        writer.WriteEndObject();
    }

    public override bool CanConvert( Type objectType )
    {
        return objectType == typeof(Vector4);
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
    {
        throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
    }

    public override bool CanRead
    {
        get { return false; }
    }
}
