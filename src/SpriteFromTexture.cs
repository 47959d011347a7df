/*
 * Builds center-pivoted sprites covering a whole texture, returning null for a null texture.
 */
using UnityEngine;

public static class SpriteFromTexture
{
	public static Sprite Create(Texture2D tex)
	{
		Sprite sp = null;
		if (tex!=null)
		{
			int x = tex.width;
			int y = tex.height;
			// Pixels per unit is the mean of width and height, so a square texture is one unit
			// wide and a 200x100 texture uses 150.
			sp = Sprite.Create(tex,new Rect(0,0,x,y),new Vector2(0.5f,0.5f), (x+y)/2f);
			sp.name="AutoSprite";
		}
		return sp;
	}

	public static Sprite Create(Texture2D tex, float pixelsPerUnit)
	{
		Sprite sp = null;
		if (tex!=null)
		{
			int x = tex.width;
			int y = tex.height;
			sp = Sprite.Create(tex,new Rect(0,0,x,y),new Vector2(0.5f,0.5f), pixelsPerUnit);
			sp.name="AutoSprite";
		}
		return sp;
	}

	public static void Create(Texture2D tex, out Sprite sp)
	{
		if (tex!=null)
		{
			int x = tex.width;
			int y = tex.height;
			sp = Sprite.Create(tex,new Rect(0,0,x,y),new Vector2(0.5f,0.5f), (x+y)/2f);
		}
		else
		{
			sp = null;
		}
	}
}
