/*
 * Server-sent notice whose whole content is one string, empty when unset.
 */
namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"SseNotify")]
    public partial class SseNotify
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string data = "";
    }
}
