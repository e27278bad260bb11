/*
 * Writes a Unity Vector3 to JSON as an object with "x", "y" and "z" number properties, so (1, 2,
 * 3) becomes {"x":1,"y":2,"z":3}. CanRead is false, so the serializer does not use this converter
 * when reading, and ReadJson only throws.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class Vector3Converter : JsonConverter
{
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
    {
        Vector3 vec = (Vector3)value;
        writer.WriteStartObject();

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
        return objectType == typeof(Vector3);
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
