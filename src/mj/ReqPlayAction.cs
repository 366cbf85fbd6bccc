/*
 * Action request: two string fields, instId (1) and data (2), both starting empty so neither is
 * null.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ReqPlayAction")]
    public partial class ReqPlayAction
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"instId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string instId = "";

        [global::ProtoBuf.ProtoMember(2, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string data = "";
    }
}
