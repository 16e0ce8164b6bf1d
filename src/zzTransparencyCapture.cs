/*
 * Captures a screen region with real transparency by rendering the main camera twice, over solid
 * black and over solid white. Comparing the two images per pixel recovers alpha and color. The
 * camera's clear settings are restored afterward, and the returned texture belongs to the caller.
 */
using System.IO;
using UnityEngine;


public class zzTransparencyCapture {
	public static Texture2D capture(Rect pRect) {
		Camera camera = Camera.mainCamera;
		Texture2D img;
		
		// The clear flags and background are saved here and put back at the end, because both
		// renders change them.
		CameraClearFlags old_clear_flags = camera.clearFlags;
		Color old_background_color = camera.backgroundColor;
		
		camera.clearFlags = CameraClearFlags.SolidColor;

		camera.backgroundColor = Color.black;	
		camera.Render();
		Texture2D blackBackground = captureView(pRect);
		
		camera.backgroundColor = Color.white;		
		camera.Render();
		Texture2D whiteBackground = captureView(pRect);

		for(int col = 0; col < whiteBackground.width; col ++) {
			for(int row = 0; row < whiteBackground.height; row ++) {
				Color colorWhenBlack = blackBackground.GetPixel(col, row);
				Color colorWhenWhite = whiteBackground.GetPixel(col, row);
				
				// Pixels whose recovered alpha is zero or less are cleared. This keeps getColor
				// from dividing by zero.
				if(getAlpha(colorWhenBlack.r, colorWhenWhite.r) <= 0f) {
					whiteBackground.SetPixel(col, row, Color.clear);
					continue;
				}
				
				whiteBackground.SetPixel(col, row, getColor(colorWhenBlack, colorWhenWhite));
			}
		}
		
		// Apply uploads the edited pixels; SetPixel alone changes only the CPU-side copy.
		whiteBackground.Apply();
		img = whiteBackground;
		GameObject.DestroyImmediate(blackBackground);

		camera.backgroundColor = old_background_color;
		camera.clearFlags = old_clear_flags;
		
		return img;
	}

	public static Texture2D captureScreenshot() {
		return capture(new Rect(0, 0, Screen.width, Screen.height));
	}
	
	public static void captureScreenshot(string pFileName) {
		Texture2D screenShot = captureScreenshot();
		
		try {	
			// The using block closes the file, and the finally block destroys the texture even
			// when writing fails.
			using(FileStream fs = new FileStream(pFileName, FileMode.Create)) {
				BinaryWriter bw = new BinaryWriter(fs);
				bw.Write(screenShot.EncodeToPNG());
			}
		} finally {
			GameObject.DestroyImmediate(screenShot);
		}
	}
	
	private static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite) {
		float alpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
		// The black render holds the color times alpha, so dividing by alpha gives the color back.
		// A pixel of red 0.5 at alpha 0.5 reads 0.25 over black.
		return new Color(pColorWhenBlack.r / alpha, pColorWhenBlack.g / alpha, pColorWhenBlack.b / alpha, alpha);
	}
	
	private static float getAlpha(float pColorWhenZero, float pColorWhenOne) {
		// Uses only the red channel. Red 0.5 at alpha 0.5 reads 0.25 over black and 0.75 over
		// white, giving 1 + 0.25 - 0.75 = 0.5. An opaque pixel reads the same over both and gives
		// 1.
		return 1f + pColorWhenZero - pColorWhenOne;
	}
	
	private static Texture2D captureView(Rect pRect) {
		// The framebuffer alpha is not relied on, so transparency comes only from comparing the two renders.
		Texture2D img = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
		img.ReadPixels(pRect, 0, 0, false);		
		return img;
	}
}
