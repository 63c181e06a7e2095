/// <summary>
/// Option switches; OptionsController indexes tm_states by these values, so order matters.
/// </summary>
public enum OptionsBtnType{
	SFX,
	BGM,
	HighResolution,
}
