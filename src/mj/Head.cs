/*
 * Message header, carried in Message.head: version, sequence and timestamp, all written as signed
 * varints by protobuf-net.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"Head")]
    public partial class Head
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"version", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int version;

        [global::ProtoBuf.ProtoMember(2, Name = @"sequence", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int sequence;

        /// <summary>
        /// A long holds values beyond int range; TwosComplement writes a negative value as a
        /// ten-byte varint.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name = @"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long timestamp;
    }
}
