/*
 * Server-sent table info: instance id, seated players and room id; here roomId is field 3, after
 * players, unlike field 1 in ReqInitPlay.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"SseTableInfo")]
    public partial class SseTableInfo
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"instId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string instId = "";
        /// <summary>
        /// Empty by default; players read from the wire are appended in their order.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"players", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Player> players = new global::System.Collections.Generic.List<Player>();
        [global::ProtoBuf.ProtoMember(3, Name = @"roomId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string roomId = "";
    }
}
