/*
 * Reply to the start-play request: ret as a signed varint, then instId and a data string; instId
 * is the same field name ReqPlayAction sends.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ResInitPlay")]
    public partial class ResInitPlay
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"ret", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int ret;
        [global::ProtoBuf.ProtoMember(2, Name = @"instId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string instId = "";
        [global::ProtoBuf.ProtoMember(3, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string data = "";
    }
}
