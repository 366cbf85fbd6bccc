namespace mj
{
    [global::ProtoBuf.ProtoContract(Name = @"ResPlayAction")]
    public partial class ResPlayAction
    {
    }
}
