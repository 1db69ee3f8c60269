/// <summary>
/// Rhythm-game hit grade, lowest first; Next and Previous in MusicMiniGame.cs step through it.
/// </summary>
public enum ComboEnum
{
	Meh,
	Good,
	Great,
	Perfect
}
