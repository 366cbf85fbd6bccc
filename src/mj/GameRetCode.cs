/*
 * Lists the result codes carried in protobuf-net messages, and each ProtoEnum value matches its C#
 * value, so code and wire agree. Zero means success, 1 to 3 are general failures, and 101 to 108
 * are play-specific rejections.
 */
namespace mj
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Text; 

    [global::ProtoBuf.ProtoContract(Name = @"GameRetCode")]
    public enum GameRetCode
    {

        /// <summary>
        /// Because SUCCESS is 0, it is also what default(GameRetCode) yields, so an unset code
        /// reads as success.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"SUCCESS", Value = 0)]
        SUCCESS = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_PROTOCOL", Value = 1)]
        ERR_PROTOCOL = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_SERVER", Value = 2)]
        ERR_SERVER = 2,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_STORAGE", Value = 3)]
        ERR_STORAGE = 3,
        /// <summary>
        /// The codes from 101 to 108 form an unbroken run, and 4 to 100 are unassigned.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_NOT_FOUND", Value = 101)]
        ERR_NOT_FOUND = 101,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_OUT_OF_TURN", Value = 102)]
        ERR_OUT_OF_TURN = 102,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_CHIPS_LOCKED", Value = 103)]
        ERR_CHIPS_LOCKED = 103,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_NO_CHIPS", Value = 104)]
        ERR_NO_CHIPS = 104,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_USER_STATE", Value = 105)]
        ERR_USER_STATE = 105,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_OUT_SYNC", Value = 106)]
        ERR_OUT_SYNC = 106,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_USER_POSITION", Value = 107)]
        ERR_USER_POSITION = 107,
        [global::ProtoBuf.ProtoEnum(Name = @"ERR_PLAY_ACTION", Value = 108)]
        ERR_PLAY_ACTION = 108
    }
}
