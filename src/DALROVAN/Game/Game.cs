// The current online game session.
namespace DALROVAN.Game
{
	public class Game
	{
		public static Game current { get; set; }

		public Match activeMatch { get; set; }
	}
}
