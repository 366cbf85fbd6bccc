/*
 * Reply to ReqVerify, holding only ret, a signed integer in field 1.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ResVerify")]
    public partial class ResVerify
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"ret", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int ret;
    }
}
