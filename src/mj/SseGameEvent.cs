/*
 * Server-sent game event with its whole payload in one string, empty when unset.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"SseGameEvent")]
    public partial class SseGameEvent
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string data = "";
    }
}
