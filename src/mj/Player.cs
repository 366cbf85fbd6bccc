/*
 * One player's entry in the match and table messages: user id, chips and an int status.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"Player")]
    public partial class Player
    {
        /// <summary>
        /// Starts empty, so an absent field reads as empty, not null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"userId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string userId = "";

        [global::ProtoBuf.ProtoMember(2, Name = @"chips", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int chips;

        [global::ProtoBuf.ProtoMember(3, Name = @"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int status;
    }
}
