/*
 * Rotates and crops pixel arrays stored row by row, where pixel (x, y) sits at index y*width+x.
 */
using UnityEngine;

public class TextureUtil {
	
	/// <summary>
	/// Reads the columns from the rightmost to the left, each from row 0 upward, so the result is
	/// height wide and width tall. For a 2x1 input [a,b] the output is the single column [b,a].
	/// </summary>
	public static Color[] getPixels90(Color[] color,int width, int height) {
		
		Color[] newColor = new Color[color.Length];
		int k = 0;
		for(int i=width-1;i>=0;i--){
			for(int j=0;j<height;j++){
				int index = j*width+i;
				newColor[k] = color[index];
				k++;
			}
		}
		return newColor;
	}
	
	/// <summary>
	/// Reverses the whole array, which gives a half turn at the same size.
	/// </summary>
	public static Color[] getPixels180(Color[] color,int width, int height) {
		
		Color[] newColor = new Color[color.Length];
		int k = 0;
		for(int i=height-1;i>=0;i--){
			for(int j=width-1;j>=0;j--){
				int index = i*width+j;
				newColor[k] = color[index];
				k++;
			}
		}
		return newColor;
	}
	
	/// <summary>
	/// Reads the columns from left to right, each from the last row down to row 0; the result is
	/// height wide and width tall.
	/// </summary>
	public static Color[] getPixels270(Color[] color,int width, int height) {
		
		Color[] newColor = new Color[color.Length];
		int k = 0;
		for(int i=0;i<width;i++){
			for(int j=height-1;j>=0;j--){
				int index = j*width+i;
				newColor[k] = color[index];
				k++;
			}
		}
		return newColor;
	}
	
	/// <summary>
	/// Copies a width by height block starting at (fromX, fromY) from an image oldWidth wide. The
	/// block must lie inside the source, or the indexing throws.
	/// </summary>
	public static Color[] getTrimPixels(Color[] color,int oldWidth, int fromX,int fromY, int width, int height){
		Color[] crop = new Color[width*height];		
		int k = 0;		
		for(int i=fromY;i<fromY+height;i++){
			for(int j=fromX;j<fromX+width;j++){
				int index = i*oldWidth+j;				
				crop[k] = color[index];
				k++;
			}
		}
		return crop;
	}	
}
