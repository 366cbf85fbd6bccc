/*
 * Request to start play, carrying only a room id in string field 1.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ReqInitPlay")]
    public partial class ReqInitPlay
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"roomId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string roomId = "";
    }
}
