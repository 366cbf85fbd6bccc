/*
 * Defines the numeric message identifiers used with protobuf-net, and each ProtoEnum value matches
 * its C# value, so code and wire agree. Renumbering a member changes what peers encode and decode.
 * Values are grouped: requests at 1 and 11–14, responses at 101 and 111–114, SSE messages at
 * 200–203 and 300–302, and heartbeat and ping at 900 and above.
 */
namespace mj
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Text; 

    [global::ProtoBuf.ProtoContract(Name = @"GameMsgId")]
    public enum GameMsgId
    {

        /// <summary>
        /// Zero is what default(GameMsgId) yields, so an identifier that was never set reads as
        /// MSGID_NULL.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_NULL", Value = 0)]
        MSGID_NULL = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_VERIFY", Value = 1)]
        MSGID_REQ_VERIFY = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_INIT_PLAY", Value = 11)]
        MSGID_REQ_INIT_PLAY = 11,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_QUIT_PLAY", Value = 12)]
        MSGID_REQ_QUIT_PLAY = 12,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_PLAY_ACTION", Value = 13)]
        MSGID_REQ_PLAY_ACTION = 13,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_PLAY_READY", Value = 14)]
        MSGID_REQ_PLAY_READY = 14,
        /// <summary>
        /// Each response sits 100 above its request: MSGID_REQ_VERIFY 1 pairs with 101, and
        /// MSGID_REQ_PLAY_READY 14 pairs with 114.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_VERIFY", Value = 101)]
        MSGID_RES_VERIFY = 101,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_INIT_PLAY", Value = 111)]
        MSGID_RES_INIT_PLAY = 111,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_QUIT_PLAY", Value = 112)]
        MSGID_RES_QUIT_PLAY = 112,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_PLAY_ACTION", Value = 113)]
        MSGID_RES_PLAY_ACTION = 113,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_PLAY_READY", Value = 114)]
        MSGID_RES_PLAY_READY = 114,
        /// <summary>
        /// These SSE values have neither a REQ nor a RES prefix, and no request in this enum pairs
        /// with them.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_TABLE_INFO", Value = 200)]
        MSGID_SSE_TABLE_INFO = 200,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_GAME_EVENT", Value = 201)]
        MSGID_SSE_GAME_EVENT = 201,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_MATCH_INFO", Value = 202)]
        MSGID_SSE_MATCH_INFO = 202,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_MATCH_RESULT", Value = 203)]
        MSGID_SSE_MATCH_RESULT = 203,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_STATUS_UPDATE", Value = 300)]
        MSGID_SSE_STATUS_UPDATE = 300,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_CHAT", Value = 301)]
        MSGID_SSE_CHAT = 301,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_SSE_BCAST", Value = 302)]
        MSGID_SSE_BCAST = 302,
        /// <summary>
        /// MSGID_HEARTBEAT has no REQ or RES counterpart in this enum.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_HEARTBEAT", Value = 900)]
        MSGID_HEARTBEAT = 900,
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_REQ_PING", Value = 901)]
        MSGID_REQ_PING = 901,
        /// <summary>
        /// MSGID_RES_PING is 10 above MSGID_REQ_PING (901 to 911), not 100 like the pairs in the
        /// lower bands.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"MSGID_RES_PING", Value = 911)]
        MSGID_RES_PING = 911
    }
}
