/*
 * Server-sent match state: match id, stage, state and the player list, numbered 1 to 4 on the
 * wire.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"SseMatchInfo")]
    public partial class SseMatchInfo
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"matchId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string matchId = "";

        [global::ProtoBuf.ProtoMember(2, Name = @"stage", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int stage;

        [global::ProtoBuf.ProtoMember(3, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int state;

        /// <summary>
        /// The list starts empty and protobuf-net appends each decoded Player to it, so an absent
        /// field gives an empty list, not null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"players", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Player> players = new global::System.Collections.Generic.List<Player>();
    }
}
