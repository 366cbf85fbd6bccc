/*
 * Verification request with two string fields, uid and skey, numbered 1 and 2; both start empty
 * instead of null.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ReqVerify")]
    public partial class ReqVerify
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"uid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string uid = "";
        [global::ProtoBuf.ProtoMember(2, Name = @"skey", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string skey = "";
    }
}
