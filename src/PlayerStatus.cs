// A match player's status, cast from mj.Player.status (no named value is used).
public enum PlayerStatus
{
}
