// Names of the sound clips: spoken actions by voice (a double also by its count) and the tile faces.
public class AudioClipName
{
	static AudioClipName _instance = new AudioClipName();

	public static AudioClipName Instance {
		get { return _instance; }
	}

	public string getGenderClipName(enumGender gender, enumGenderAction action, int time)
	{
		string name = gender + "_" + action;
		if (action == enumGenderAction.adouble && time > 0) {
			name += time;
		}
		return name;
	}

	public string getTileClipName(int tileFace)
	{
		return tileFace >= 0 && tileFace < 16 ? "tile_" + tileFace : "";
	}
}
