// Stand-in for the NGif-style AnimatedGifEncoder (Gif.Components): collects RGB frames and writes a real animated GIF with ImageSharp.
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Gif.Components
{
	public class AnimatedGifEncoder
	{
		readonly List<Image<Rgb24>> _frames = new List<Image<Rgb24>>();
		Stream _stream;
		bool _globalPalette;
		int _delay, _repeat = -1;

		public void SetFrameRate(float fps) { if (fps != 0f) _delay = (int)System.Math.Round(100f / fps); }
		public void SetRepeat(int iter) { if (iter >= 0) _repeat = iter; }
		public void InitPixelSpace(byte[] rgb) => _globalPalette = rgb != null;

		public bool Start(Stream os)
		{
			if (os == null) return false;
			_stream = os;
			_frames.Clear();
			return true;
		}

		public bool AddFrame(int width, int height, byte[] rgb)
		{
			if (_stream == null || rgb == null || width <= 0 || height <= 0) return false;
			var frame = Image.LoadPixelData<Rgb24>(rgb, width, height);
			if (_frames.Count > 0 && (width != _frames[0].Width || height != _frames[0].Height))
				frame.Mutate(x => x.Resize(_frames[0].Width, _frames[0].Height));
			_frames.Add(frame);
			return true;
		}

		public bool Finish()
		{
			if (_stream == null) return false;
			bool ok = _frames.Count > 0;
			if (ok)
			{
				using (var gif = _frames[0].Clone())
				{
					for (int i = 1; i < _frames.Count; i++) gif.Frames.AddFrame(_frames[i].Frames.RootFrame);
					foreach (var frame in gif.Frames) frame.Metadata.GetGifMetadata().FrameDelay = _delay;
					gif.Metadata.GetGifMetadata().RepeatCount = (ushort)(_repeat < 0 ? 1 : _repeat);
					gif.SaveAsGif(_stream, new GifEncoder { ColorTableMode = _globalPalette ? GifColorTableMode.Global : GifColorTableMode.Local });
				}
			}
			_stream.Flush();
			foreach (var f in _frames) f.Dispose();
			_frames.Clear();
			_stream = null;
			return ok;
		}
	}
}
