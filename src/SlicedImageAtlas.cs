using UnityEngine;

/// <summary>
/// Cuts the picture a level shows into its rows x columns of tile elements, each named for the
/// picture and its cell.
/// </summary>
public class SlicedImageAtlas {
	public static void LoadAtlasForLevel(int level, int rows, int columns) {
		// The pictures are missing art: each is a blank placeholder as large as the game scene's
		// picture area, that is GAME_latex as GameScene scales it to latexWidth.
		float latexWidth = ((Explorer11) CandyBase.instance).gameScene.latexWidth;
		FAtlasElement latex = Futile.atlasManager.GetElementWithName("GAME_latex");
		Texture2D picture = new Texture2D((int) latexWidth, (int) (latexWidth * latex.height / latex.width));
		
		for (int row = 0; row < rows; row++) {
			for (int column = 0; column < columns; column++) {
				Futile.atlasManager.LoadAtlasFromTexture(ElementName(level, row, column), new Texture2D(picture.width / columns, picture.height / rows));
			}
		}
	}
	
	public static string ElementName(int level, int row, int column) {
		return "pic" + GameLogic.GetPicForLevel(level) + "_" + row + "_" + column;
	}
}
