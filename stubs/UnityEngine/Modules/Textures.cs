// Stand-in for UnityEngine textures: Texture, Texture2D (keeps its pixels, real PNG via ImageSharp), RenderTexture.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		protected Color[] _pixels = new Color[0];
		protected int _width, _height;
		public int width => _width;
		public int height => _height;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public bool Resize(int w, int h)
		{
			_width = Math.Max(w, 0); _height = Math.Max(h, 0);
			_pixels = new Color[_width * _height];
			return true;
		}

		int Wrap(int v, int n) => wrapMode == TextureWrapMode.Repeat ? ((v % n) + n) % n : Math.Clamp(v, 0, n - 1);

		public Color GetPixel(int x, int y) => _width == 0 || _height == 0 ? default : _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];

		public void SetPixel(int x, int y, Color color)
		{
			if (_width == 0 || _height == 0) return;
			_pixels[Wrap(y, _height) * _width + Wrap(x, _width)] = color;
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) => Resize(width, height);

		public Color32[] GetPixels32()
		{
			var result = new Color32[_pixels.Length];
			for (int i = 0; i < result.Length; i++) result[i] = _pixels[i];
			return result;
		}

		/// <summary>
		/// Does nothing here; Unity uploads the pixel data to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>
		/// With no active RenderTexture the region is filled with black, whereas Unity reads from
		/// the screen; target pixels outside the texture are skipped.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			var from = RenderTexture.active;
			for (int y = 0; y < (int) source.height; y++)
			for (int x = 0; x < (int) source.width; x++)
			{
				int tx = destX + x, ty = destY + y;
				if (tx < 0 || ty < 0 || tx >= _width || ty >= _height) continue;
				_pixels[ty * _width + tx] = from != null ? from.GetPixel((int) source.x + x, (int) source.y + y) : Color.black;
			}
		}

		public byte[] EncodeToPNG()
		{
			using var image = new Image<Rgba32>(Math.Max(_width, 1), Math.Max(_height, 1));
			for (int y = 0; y < _height; y++)
			for (int x = 0; x < _width; x++)
			{
				Color32 c = _pixels[y * _width + x];
				image[x, _height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
			}
			using var stream = new MemoryStream();
			image.SaveAsPng(stream);
			return stream.ToArray();
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			Resize(width, height);
			this.depth = depth;
		}
	}
}
