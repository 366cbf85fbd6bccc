/*
 * Server-sent match outcome: matchId, stage and players as in SseMatchInfo but with no state, so
 * players here is field 3.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"SseMatchResult")]
    public partial class SseMatchResult
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"matchId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string matchId = "";

        [global::ProtoBuf.ProtoMember(2, Name = @"stage", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int stage;

        /// <summary>
        /// Starts empty, so a result with no players reads as an empty list.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name = @"players", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Player> players = new global::System.Collections.Generic.List<Player>();
    }
}
