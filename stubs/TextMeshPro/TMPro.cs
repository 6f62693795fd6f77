// Stand-in for TextMesh Pro: text components holding their text, with a per-character text info rebuilt from it (no rendering).
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int vertexIndex;
		public int materialReferenceIndex;
		public bool isVisible;
	}

	public struct TMP_MeshInfo
	{
		public Color32[] colors32;
		public Vector3[] vertices;
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[0], vertices = new Vector3[0] } };
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex Tags = new Regex("<[^<>]*>");
		string _text = "";
		bool _dirty = true;
		TMP_TextInfo _textInfo = new TMP_TextInfo();
		public bool richText = true;

		public string text
		{
			get => _text;
			set { _text = value ?? ""; _dirty = true; }
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				if (_dirty) ForceMeshUpdate();
				return _textInfo;
			}
		}

		public void ForceMeshUpdate()
		{
			// Any text in angle brackets is dropped as a tag here, where TextMesh Pro drops only
			// tags it recognizes and shows the rest; vertices stay all zero.
			var shown = richText ? Tags.Replace(_text, "") : _text;
			var info = new TMP_TextInfo { characterCount = shown.Length, characterInfo = new TMP_CharacterInfo[shown.Length] };
			var colors = new Color32[shown.Length * 4];
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
			info.meshInfo[0] = new TMP_MeshInfo { colors32 = colors, vertices = new Vector3[colors.Length] };
			for (int i = 0; i < shown.Length; i++)
				info.characterInfo[i] = new TMP_CharacterInfo { character = shown[i], index = i, vertexIndex = i * 4, isVisible = !char.IsWhiteSpace(shown[i]) };
			_textInfo = info;
			_dirty = false;
		}

		public void UpdateVertexData() { }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
