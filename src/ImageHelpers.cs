/*
 * Builds new Texture2D objects from per-pixel math on GetPixels arrays: it alpha-composites a
 * stack of layers, tints a grayscale mask with one flat colour, and mixes two images through a
 * channel-wise product. Inputs are matched pixel by pixel through the same array index, so they
 * need the same size and must be readable. Each result is written with SetPixels and then Apply,
 * so the GPU copy matches the pixel array.
 */
using UnityEngine;

public class ImageHelpers{

	//贴图混合 两张贴图 后方贴图
	public static Texture2D BlendTexture(params Texture2D[] texture)
	{
		// With fewer than two inputs, the first texture object itself is returned rather than a
		// new one, and an empty array throws on texture[0].
		if(texture.Length >= 2){
			// The output takes its size from the first layer, and every later layer is read by the
			// same pixel index.
			Texture2D texColor = new Texture2D (texture[0].width ,texture[0].height ); 
			for (int i = 1; i < texture.Length; i++)
			{
				// The first pass puts texture[1] over texture[0]. Each later pass puts the next
				// layer over the result accumulated so far in texColor.
				if(i==1){
					Color[] backCor = texture[i-1].GetPixels();

					Color[] frontCol = texture[i].GetPixels();

					Color[] final_color = new Color[backCor.Length];
					for (int j = 0; j < backCor.Length; j++)
					{
						Color backC = backCor[j];
						Color frontC = frontCol[j];

						float front_a = frontC.a;
						float back_a = 1 - frontC.a;

						// This is the standard "over" operator. For example, front alpha 0.5 over
						// back alpha 1 gives final = 0.5 + 0.5 * 1 = 1, and the colour becomes
						// front * 0.5 + back * 0.5.
						float final = front_a + back_a  * backC.a;
						Color resultColor = (frontC * front_a + backC * backC.a * back_a) / final ;
						resultColor.a = final;
						final_color [j] = resultColor;
					}

					texColor.SetPixels (final_color);
					texColor.Apply ();
				}else{
					
					Color[] backCor = texColor.GetPixels();

					Color[] frontCol = texture[i].GetPixels();

					Color[] final_color = new Color[backCor.Length];
					for (int j = 0; j < backCor.Length; j++)
					{
						Color backC = backCor[j];
						Color frontC = frontCol[j];

						float front_a = frontC.a;
						float back_a = 1 - frontC.a;

						float final = front_a + back_a  * backC.a;
						Color resultColor = (frontC * front_a + backC * backC.a * back_a) / final ;
						resultColor.a = final;
						final_color [j] = resultColor;
					}

					texColor.SetPixels (final_color);
					texColor.Apply ();
				}
			}
			return texColor;
		}else{
			return texture[0];
		}
	}

	/// <summary>
	/// GetColorTextureFromGrayImage
	/// </summary>
	public static Texture2D GetColorTextureFromGrayImage(Texture2D grayImage, Color colorImage, float alpha_value)
	{
		Texture2D saveTexture = new Texture2D (grayImage.width, grayImage.height);

		Color[] grayColors = grayImage.GetPixels ();
		Color[] finalColors = new Color[grayColors.Length];
		// RGB is the flat colour for every pixel, and only alpha varies. For example, gray 0.5
		// with colour alpha 1 and alpha_value 0.8 gives alpha 0.4.
		for (int i = 0; i < grayColors.Length; i++) {
			finalColors [i].r = colorImage.r;
			finalColors [i].g = colorImage.g;
			finalColors [i].b = colorImage.b;
			finalColors [i].a = grayColors[i].grayscale * colorImage.a * alpha_value;
		}
		saveTexture.SetPixels (finalColors);
		saveTexture.Apply ();
		return saveTexture;
	}

	/// <summary>
	/// 图片叠加
	/// </summary>
	public static Texture2D OverlapImage_SF(Texture2D image_0, Texture2D image_1)
	{
		Texture2D image = new Texture2D(image_0.width, image_1.height);
		Color[] color_0 = image_0.GetPixels(); // 加灰反相图 3
		Color[] color_1 = image_1.GetPixels();

		// 变化为C1 B2
		Color[] befor_Color = new Color[color_0.Length];
		// The first pass stores the channel-wise product of the two images, including alpha.
		for (int i = 0; i < color_0.Length; i++) {
			befor_Color [i].r = color_0[i].r * color_1[i].r;
			befor_Color [i].g = color_0[i].g * color_1[i].g;
			befor_Color [i].b = color_0[i].b * color_1[i].b;
			befor_Color [i].a = color_0[i].a * color_1[i].a;
		}

		// The second pass averages the first image with 1.5 times that product. For example, 0.8
		// and 0.5 give a product of 0.4, then (0.8 + 0.6) / 2 = 0.7.
		for (int i = 0; i < color_0.Length; i++) {
			befor_Color [i].r = (color_0[i].r + befor_Color [i].r * 1.5f)/2;
			befor_Color [i].g = (color_0[i].g + befor_Color [i].g * 1.5f)/2;
			befor_Color [i].b = (color_0[i].b + befor_Color [i].b * 1.5f)/2;
			befor_Color [i].a = (color_0[i].a + befor_Color [i].a * 1.5f)/2;
		}

		image.SetPixels(befor_Color);
		image.Apply();
		return image;
	}
}
