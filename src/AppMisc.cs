/*
 * Groups the string constants the game looks up by value instead of writing literals inline:
 * singleton registry keys, GameObject tags, an Android class name, asset paths, PlayerPrefs keys,
 * and server ids for login platforms, metrics and tasks. None of the classes has state or
 * behavior; each is only a named set of const strings.
 */
using UnityEngine;


public class ClassName
{
    /// <summary>
    /// These are keys for Singleton.getInstance. MiscData fetches the proxy and controller with
    /// GAME_PROXY and GAME_CONTROLLER, so each value must equal the name its object was registered
    /// under.
    /// </summary>
    public const string GAME_CONTROLLER = "GameController";
    public const string GAME_PROXY = "GameProxy";
    public const string GAME_MODEL = "GameModel";
    public const string GAME_DEBUG_DATA = "ConfigForDebug";
};

// misc enums

public class Tags
{
    /// <summary>
    /// Tag strings must match tags defined in the Unity project. UN_TAG is Unity's built-in default
    /// tag.
    /// </summary>
    public const string UI_ACTION = "UIAction";
    public const string CHOOSE_ACTION = "ChooseAction";
    public const string MY_TILE = "MyTile";
    public const string OTHER_TILE = "OtherTile";

    public const string TILE_ON_TABLE = "TileOnTable";
    public const string DLG_ACTION = "DlgAction";

    public const string GLOBAL_UI_EXT = "GlobalUiExt";

    public const string TING_INFO = "TingInfo";

    public const string UN_TAG = "Untagged";
}

public class AndroidClassNames
{
    public const string LORLERIO_CLASS_NAME = "cn.lorlerio.MjChannel";
}

public class FilePath
{

    public const string TILE_PREFABS = "Perfabs/majiang_ThreeUV_high";
    public const string ACTION_CHI_PENG_PREFABS = "Perfabs/ButtonPlane";
    public const string ACTION_CHI_PLANE = "Perfabs/chiPlane";
    public const string ACTION_CHI_PNG= "Model/Texture/Diffuse";

    public const string TING_FAN_WORDS = "Perfabs/TingFanWords";
    public const string TING_LEFT_CNT_WORDS = "Perfabs/LeftCnt";

    /// <summary>
    /// Entries ending in a slash are folder prefixes that a file name is appended to. The others
    /// name a single asset.
    /// </summary>
    public const string TILE_BASE_MATERIAL_NAME = "Model/Texture/Diffuse/";
    public const string TILE_BASE_MATERIAL_IMP_NAME = "Model/Texture/Normal/";
    public const string TILE_BASE_MATERIAL_BK_NAME = "Model/Texture/Materials/";

    public const string TABLEUI_BASE_TEXTURE_PATH = "UI_Texture/TableUI/";
    public const string LOBBY_BASE_TEXTURE_PATH = "UI_Texture/Lobby/";

    public const string MODEL_BASE_DIFFUSE_PATH = "Model/Texture/Diffuse/";


    public const string EFFECT_TILE_GROUND = "Perfabs/TileGround";
    public const string EFFECT_TILE_TING = "Perfabs/liuguang";
    public const string EFFECT_TILE_FLOWER = "Perfabs/tingtexiao";

    public const string DOUBLE_WORDS = "UI_Texture/";
    public const string DOUBLE_EFFECT = "Perfabs/jiabeitexiao";

};

// instead of PlayerPrefs magic strings.
public class PrefKeys
{
    /// <summary>
    /// MiscData reads the two *_time keys and MSG_LAST_READ_TIME with PlayerPrefs.GetInt and
    /// compares them with item timestamps to count unread items. PERSISTENT_AID and PERSISTENT_PID
    /// are written on a platform login switch and deleted to fall back to device-id login.
    /// </summary>
    public const string MSG_LAST_READ_TIME = "msg_last_read_time";
    public const string EVENT_LAST_CHECKED_time = "event_last_checked_time";
    public const string TASK_LAST_CHECKED_time = "task_last_checked_time";

    public const string OFFLINE_MATCH_CNT = "offline_match_cnt";

    public const string LAST_LAUNCH_TIME = "last_launch_time";

    public const string PERSISTENT_PID = "persistent_pid";
    public const string PERSISTENT_AID = "persistent_aid";
}

public class PlatformIds
{
    /// <summary>
    /// These are compared with MiscDataStore.loginPid. DEVICE_ID_PLATFORM is the login that
    /// onUserAuthorized falls back to.
    /// </summary>
    public const string DEVICE_ID_PLATFORM = "0";
    public const string GAME_CENTER = "1";
}

public class MetricIds
{
    public const string FIRST_OFFLINE_MATCH = "1001";
}

public class TaskIds
{
    public const string FIRST_OFFLINE_TASK = "101";
}
