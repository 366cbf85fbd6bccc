// The tint of a tile that a pending chi/peng/gang would use.
public enum ColorPromptType
{
	Chi,
	Peng,
	Gang
}
