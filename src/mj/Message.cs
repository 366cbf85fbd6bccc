/*
 * Wire envelope: field 1 is the Head, field 2 a body of raw bytes that protobuf-net passes through
 * undecoded.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"Message")]
    public partial class Message
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"head", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Head head;

        [global::ProtoBuf.ProtoMember(2, Name = @"body", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public byte[] body;
    }
}
