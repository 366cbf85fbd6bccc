// Writes and reads the protocol messages (namespace mj) with protobuf-net.
using System;
using System.IO;
using ProtoBuf.Meta;

namespace com.dalrovan
{
	public class ProtobufSerializer
	{
		public void Serialize(Stream dest, object value)
		{
			RuntimeTypeModel.Default.Serialize(dest, value);
		}

		/// <summary>
		/// With null value, protobuf-net builds a new instance of type; otherwise it merges into
		/// value.
		/// </summary>
		public object Deserialize(Stream source, object value, Type type)
		{
			return RuntimeTypeModel.Default.Deserialize(source, value, type);
		}
	}
}
