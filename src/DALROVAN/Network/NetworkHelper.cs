/*
 * Deserializes protobuf message bodies into a requested type. The generic form casts the result
 * with "as", so a mismatched type yields null. A length of -1 means the rest of the buffer from
 * offset.
 */
using DALROVAN.User;

namespace DALROVAN.Network
{
    public class NetworkHelper
    {
        public static T readMessage<T> (byte[] buffer, int offset = 0, int length = -1) where T: class
        {
            return readMessage (typeof(T), buffer, offset, length) as T;
        }
        
        public static object readMessage (System.Type type, byte[] buffer, int offset = 0, int length = -1)
        {
            if (length == -1) {
                length = buffer.Length - offset;
            }
            com.dalrovan.ProtobufSerializer serializer = new com.dalrovan.ProtobufSerializer ();
            using (System.IO.MemoryStream msStream = new System.IO.MemoryStream (buffer, offset, length)) {
                return serializer.Deserialize (msStream, null, type);
            }
        }
    }
}
