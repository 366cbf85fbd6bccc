/*
 * Reply to an action request: a ret code and a data string, data in field 2 as in ReqPlayAction.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ResPlayAction")]
    public partial class ResPlayAction
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"ret", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int ret;
        [global::ProtoBuf.ProtoMember(2, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string data = "";
    }
}
