// Stands in for msgpack-unity's ObjectPacker: reads MessagePack with the MessagePack package and fills the type's fields by name through Json.NET.
using MessagePack;
using Newtonsoft.Json;

namespace MsgPack
{
	public class ObjectPacker
	{
		public T Unpack<T>(byte[] buf)
		{
			// Maps become JSON objects keyed by the packed names, so each value lands in the field
			// of that name, read as Json.NET reads the game's JSON answers.
			return JsonConvert.DeserializeObject<T>(MessagePackSerializer.ConvertToJson(buf));
		}
	}
}
