/// <summary>
/// Opened over a suspended game. Its resume button, and its close, go back to the game, which
/// closes the popup.
/// </summary>
public class PausePopup : CandyPopup {
	public PausePopup() : base("Paused", "Elegance72_store", 1.4f, 1.4f, 360f, 240f, true, false) {
		CandySliceButton resumeButton = new CandySliceButton("STORE_navButtonLight", 200, 60, 23.5f, 17.5f, 23.5f, 17.5f, ((Explorer11) CandyBase.instance).pauseButtonSound.name);
		resumeButton.SetLabel("Elegance72_store", "Resume", 0, 2, 0.8f, 0.0f);
		resumeButton.y = -40;
		resumeButton.SignalRelease += HandleCloseRelease;
		_panel.AddChild(resumeButton);
	}

	protected override void HandleCloseRelease(CandySliceButton button) {
		((Explorer11) CandyBase.instance).gameScene.ResumeGame();
	}
}
