/*
 * Plots two series of samples as red and green lines onto a texture shown in an IMGUI box. init
 * sizes the sample arrays and the texture. addValue stores at most one sample per 0.01 s of
 * graphTimer, which only draw advances, so draw must keep being called for samples to be taken.
 * Samples fill a ring of size slots, and when it wraps the texture is replaced with a blank one.
 */
using System;
using UnityEngine;

[Serializable]
public class Graph
{
	public float[] x1;
	public float[] x2;
	public int width;
	public int height;

	public int marginx = 1;
	public int marginy = 1;

	public int offsetx;
	public int offsety;

	public int count;
	public int size;

	public float sizey = 1;

	public float maxy;
	public float miny;

	public float graphTimer;

	public int textureSizeX = 512;
	public int textureSizeY = 256;

	public Texture2D bgImage;

	/// <summary>
	/// Integer Bresenham line: deltas are doubled so the half-step test needs no fractions, and
	/// fraction tracks the error against the ideal line, stepping the minor axis whenever it turns
	/// non-negative.
	/// </summary>
	public static void Line(Texture2D tex, int x0, int y0, int x1, int y1, Color col)
	{
		int dy = y1 - y0;
		int dx = x1 - x0;
		int stepx; int stepy;

		// Endpoints are clamped after dx and dy are taken, so direction and slope come from the
		// unclamped line.
		x0 = Mathf.Clamp(x0, 0, tex.width - 1);
		x1 = Mathf.Clamp(x1, 0, tex.width - 1);
		y0 = Mathf.Clamp(y0, 0, tex.height - 1);
		y1 = Mathf.Clamp(y1, 0, tex.height - 1);

		if (dy < 0)
		{
			dy = -dy; stepy = -1;
		}
		else
		{
			stepy = 1;
		}
		if (dx < 0)
		{
			dx = -dx; stepx = -1;
		}
		else
		{
			stepx = 1;
		}

		dy <<= 1;
		dx <<= 1;

		tex.SetPixel(x0, y0, col);
		int fraction;
		// From (0,0) to (4,2): dx 8, dy 4, fraction starts at 0, and the pixels set are (0,0),
		// (1,1), (2,1), (3,2), (4,2).
		if (dx > dy)
		{
			fraction = dy - (dx >> 1);
			while (x0 != x1)
			{
				if (fraction >= 0)
				{
					y0 += stepy;
					fraction -= dx;
				}
				x0 += stepx;
				fraction += dy;
				tex.SetPixel(x0, y0, col);
			}
		}
		else
		{
			fraction = dx - (dy >> 1);
			while (y0 != y1)
			{
				if (fraction >= 0)
				{
					x0 += stepx;
					fraction -= dy;
				}
				y0 += stepy;
				fraction += dx;
				tex.SetPixel(x0, y0, col);
			}
		}
	}

	public virtual void addValue(float val1, float val2, float _size)
	{
		sizey = _size;

		if (graphTimer >= 0.01f)
		{
			graphTimer = 0;
			x1[count] = val1;
			x2[count] = val2;
			count++;

			// When the buffer fills, writing starts again at slot 0 with a fresh blank texture, and
			// the old texture is released.
			if (count > size - 1)
			{
				count = 0;
				UnityEngine.Object.Destroy(bgImage);
				bgImage = new Texture2D(textureSizeX, textureSizeY, TextureFormat.ARGB32, false);
			}
			// Apply uploads the pixels set since the previous Apply, including those draw wrote,
			// so lines drawn by draw appear only once the next sample is stored.
			bgImage.Apply(false);
		}
	}

	public virtual void init(int _size, int _x, int _y, int _width, int _height)
	{
		graphTimer = 0;

		size = _size;
		count = 0;

		offsetx = _x;
		offsety = _y;

		bgImage = new Texture2D(textureSizeX, textureSizeY, TextureFormat.ARGB32, false);
		bgImage.Apply(false);

		width = _width;
		height = _height;

		x1 = new float[size];
		x2 = new float[size];

		for (int i = 0; i < size; i++)
		{
			addValue(UnityEngine.Random.Range(0, 10), UnityEngine.Random.Range(0, 10), 1);
		}
	}

	public virtual void SetRectangle(int _x, int _y, int _width, int _height)
	{
		offsetx = _x;
		offsety = _y;
		width = _width;
		height = _height;
	}

	public virtual void CreateRandomData()
	{ }

	public virtual void findminmax()
	{
		// Extremes only grow from their current values.
		for (int i = 0; i < count; i++)
		{
			// Only the first series is scanned.
			if (x1[i] >= maxy)
				maxy = x1[i];

			if (x1[i] <= miny)
				miny = x1[i];
		}
	}

	public virtual void draw(bool drawTexture)
	{
		if (drawTexture)
			GUI.Box(new Rect(offsetx, offsety, width, height), bgImage);

		//draw zero line
		Line(bgImage, marginx, marginy + bgImage.height / 2, marginx + bgImage.width, marginy + bgImage.height / 2, new Color(1, 1, 0.5f, 1));

		// Integer division happens before the float conversion: 512 pixels over 100 samples gives
		// 5 per sample, using 500 pixels.
		float _x = bgImage.width / size;
		// A value v lands on row v × height / sizey counted from row 0; sizey 10 on 256 rows puts
		// 5 at row 128.
		float _y = bgImage.height / sizey;
		float offset = 0;

		for (int i = 0; i < count - 1; i++)
		{
			Line(bgImage, (int)(i * _x), (int)(offset + x1[i] * _y), (int)((i + 1) * _x), (int)(offset + x1[i + 1] * _y), new Color(1, 0, 0, 1));
			Line(bgImage, (int)(i * _x), (int)(offset + x2[i] * _y), (int)((i + 1) * _x), (int)(offset + x2[i + 1] * _y), new Color(0, 1, 0, 1));
		}
		graphTimer += Time.deltaTime;
	}
}
