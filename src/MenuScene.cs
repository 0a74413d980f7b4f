/// <summary>
/// The first screen, under the top bar. Its play button slides the level start screen in.
/// </summary>
public class MenuScene : CandyScene {
	public MenuScene() : base(true, false) {
		CandySliceButton playButton = new CandySliceButton("GAME_navButtonLight", 220, 70, 23.5f, 17.5f, 23.5f, 17.5f, ((Explorer11) CandyBase.instance).advanceScreenSound.name);
		playButton.SetLabel("Elegance72_game", "Play", 0, 2, 1.0f, 0.0f);
		playButton.SignalRelease += delegate (CandySliceButton button) {
			((Explorer11) CandyBase.instance).levelStartAndResultScene.LevelStart();
		};
		AddChild(playButton);
	}
}
